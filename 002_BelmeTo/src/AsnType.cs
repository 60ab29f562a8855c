using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// <para>A superclass which all ASN.1 types belong to.The class is abstract.</para>
    /// 
    /// </summary>
	public abstract class AsnType {
        /// <summary>
        /// <para>Universal tag number of SEQUENCE.</para>
        /// </summary>
		public const int SEQUENCE = (int)UniversalTag.Sequence;
        /// <summary>
        /// <para>AsnTag of a ASN.1 type.</para>
        /// </summary>
		protected AsnTag tag;
        /// <summary>
        /// <para>AsnTag of the explicitly tagged sub-TLV</para>
        /// </summary>
		protected AsnTag explicitTag;
        /// <summary>
        /// <para>AsnLength of this ASN.1 type</para>
        /// </summary>
		protected AsnLength length;
        /// <summary>
        /// <para>AsnLength of the explicitly tagged sub-TLV</para>
        /// </summary>
		protected AsnLength explicitLength;
		/// <summary>
        /// <para>Indicates whether the ASN.1 type is an optional element.</para>
		/// </summary>
		protected bool isOptional;
		/// <summary>
        /// <para>Indicates whether the ASN.1 type has a default value.</para>
		/// </summary>
		protected bool hasDefault;
		/// <summary>
        /// <para>The ASN.1 element's tagging state.</para>
		/// </summary>
		protected TagState state;

		/// <summary>
        /// <para>Inidicate this ASN.1 element is obsolete when encoding or decoding its parent type.
		/// </para>
		/// </summary>
		private bool isObsolete;
        /// <summary>
        /// <para>Indicates whether the ASN.1 type holds its default value.</para>
        /// </summary>
        /// <returns>
        /// True if the ASN.1 type holds its default value.
        /// False otherwise.
        /// </returns>
		internal abstract bool AtDefault();
        /// <summary>
        /// <para>Encode the ASN.1 type to a byte-array according to the encoding rule of ASN.1.</para>
        /// </summary>
        /// <returns>
        /// A byte-array which is the encoding of the ASN.1 type.
        /// </returns>
		public abstract byte[] Encode();
        
        /// <summary>
        /// In AsnBigInteger and AsnBitString an unset value is encoded with empty content instead
        /// of throwing.
        /// </summary>
        public abstract byte[] BerEncode();
        /// <summary>
        /// <para>Decode a Asn1Stream to a ASN.1 type.</para>
        /// </summary>
        /// <param name="str">
        /// A Asn1Stream that is encoded by Encode() in one of the ASN.1 types.
        /// </param>
		internal abstract void Decode(Asn1Stream str);
		/// <summary>
        /// <para>An AsnTag of ASN.1 type.</para>
		/// </summary>
		public AsnTag Tag
		{
			get{
				return this.tag;
			}
		}
        /// <summary>
        /// <para>AsnTag of the explicitly tagged sub-TLV.</para>
        /// </summary>
		internal AsnTag ExplicitTag {			
			get{
				return this.explicitTag;
			}				
		}
		/// <summary>
		/// <para>Default constructor.To ensure all members are initialized correcttly.</para>
		/// <para>All fields are assigned default values.</para>
		/// </summary>
		/// <returns>
		/// None.
		/// </returns>
        protected AsnType()
		{			
			this.state = TagState.Normal;
			this.isOptional = false;
			this.hasDefault = false;
			this.isObsolete = false;
		}
        /// <summary>
		/// <para>Constructor according to the input encodings.</para>
		/// <para>All fields are assigned proper values.</para>
		/// </summary>
		/// <param name="encodedData">
		/// A byte array that is the encoding of a ASN.1 type.
		/// </param>
		/// <returns>
		/// None.
		/// </returns>
		public AsnType(byte[] encodedData) : this()
		{
			this.Decode(encodedData);
		}
       /// <summary>
        /// <para>Combine the value with tag and length of a TLV together.Insert the explicitly tagged tag and length into the TLV.</para>
       /// </summary>
		/// <param name="v">
		/// The value of a TLV.
		/// </param>
		/// <returns>
		/// A byte array that is the encoding of TLV.
		/// </returns>
		protected byte[] combineEncodings(byte[] v)
		{
			// The inner tag and length are prepended first; with explicit tagging the whole inner
			// TLV then becomes the content of the outer tag, so a three-byte inner TLV gets an
			// outer length of 3.
			List<byte> l = new List<byte>(v);
			// Stores the length as a side effect, so this.length reflects the last encoding.
			this.length = new AsnLength(l.Count);
			l.InsertRange(0, this.length.Encode());
			l.InsertRange(0, this.tag.Encode());
			if (this.state == TagState.Explicit) {
				this.explicitLength = new AsnLength(l.Count);
				l.InsertRange(0, this.explicitLength.Encode());
				l.InsertRange(0, this.explicitTag.Encode());
			}

			return l.ToArray();
		}
        /// <summary>
        /// <para>Decode to a ASN.1 object to the given tag.</para>
        /// </summary>
        /// <param name="input">
        /// input encodings.
        /// </param>
		public void Decode(byte[] input)
		{
			this.Decode(new Asn1Stream(input));
		}
        /// <summary>
        /// <para>Tag an ASN.1 type as an optional element.</para>
        /// </summary>
		public void SetAsOptional()
		{
			this.isOptional = true;
		}
        /// <summary>
        /// <para>Change an ASN.1 type's encoding from the universal to context-specific tag in an implicit way.</para>
        /// <para>An ASN.1 type is originally tagged &lt;universal,int,xx&gt; Calling SetImplicitTagged(AsnClass.Context,t)</para>
        /// <para>makes it implicitly tagged to &lt;context,int,t&gt;.</para>
        /// </summary>
        /// <param name="newClass">
        /// The new implicit tag class.
        /// </param>
        /// <param name="newStructure">
        /// The new implicit tag structure.
        /// </param>
        /// <param name="newTag">
        /// The new implicit tag number.
        /// </param>
		public void SetImplicitTagged(AsnClass newClass, AsnStructure newStructure, int newTag)
		{
			// Replaces the type's own tag, so the original universal tag is neither written nor
			// expected on decode.
			this.tag = new AsnTag(newClass, newStructure, newTag);
			this.state = TagState.Implicit;
		}
         /// <summary>
        /// <para>Change an ASN.1 type's encoding from the universal to context-specific tag in an implicit way.</para>
        /// <para>An ASN.1 type is originally tagged &lt;universal,int,xx&gt; Calling SetImplicitTagged(AsnClass.Context,t)</para>
        /// <para>makes it implicitly tagged to &lt;context,int,t&gt;.</para>
        /// </summary>
        /// <param name="newClass">
        /// The new implicit tag class.
        /// </param>
        /// <param name="newTag">
        /// The new implicit tag number.
        /// </param>
		public void SetImplicitTagged(AsnClass newClass, int newTag)
		{
			try{
				// Keeps the current structure; if the existing tag is null or the new tag is
				// rejected, the catch retries with a constructed tag.
				this.tag = new AsnTag (newClass, this.tag.Structure, newTag);
			}
			catch{
				this.SetImplicitTagged(newClass, AsnStructure.Constructed, newTag);
			}
			this.state = TagState.Implicit;
		}
        /// <summary>
        /// <para>Change an ASN.1 type's encoding from the universal to context-specific tag in an explicit way.</para>
        /// <para>An ASN.1 type is originally tagged &lt;universal,int,xx&gt; Calling SetExplicitTagged(AsnClass.Context,t)</para>
        /// <para>makes it explicitly tagged to &lt;context,int,t&gt;.</para>
        /// </summary>
        /// <param name="newClass">
        /// The new explicit tag class.
        /// </param>
        /// <param name="newTag">
        /// The new explicit tag number.
        /// </param>
		public void SetExplicitTagged(AsnClass newClass, int newTag)
		{
			// An explicit tag cannot be added over an implicit one; calling SetImplicitTagged
			// afterwards switches the state to implicit and the explicit tag stops being used.
			if (this.state == TagState.Implicit)
				throw new AsnForbiddenOperationException();
			// The outer tag always wraps a whole TLV, so it is always constructed.
			this.explicitTag = new AsnTag(newClass, AsnStructure.Constructed, newTag);
			this.state = TagState.Explicit;
		}
        /// <summary>
        /// <para>Indicates whether an ASN.1 type is optional.</para>
        /// </summary>
		internal bool Optional
		{
			get{
				return this.isOptional;
			}
		}
        /// <summary>
        /// <para>Prepare to decode a ASN.1 type.</para>
        /// <para>Match the context-specific tag with the type's own tag.</para>
        /// </summary>
        /// <param name="str">
        /// The Asn1Stream to be prepared.
        /// </param>
		internal void prepareToDecode(Asn1Stream str)
		{
			// An exhausted stream is an error before any tag is matched.
			if (str.Position == str.Length)
				throw new AsnOutofRangeException();

			// Same order as combineEncodings: outer tag and length first, then the type's own tag
			// and length.
			if (this.state == TagState.Explicit) {
				this.explicitTag.MatchTag(str);
				this.explicitLength = new AsnLength();
				this.explicitLength.Decode(str);
			}
			this.tag.MatchTag(str);
			this.length = new AsnLength();
			this.length.Decode(str);
		}
        /// <summary>
        /// <para>Obtain the true(T)L(V) from the input byte[].</para>
        /// <para>e.g. tlv = {3c 03 02 11 22} or {3c 03 04 11 22 02 33}.</para>
        /// <para>The library will throw an exception when decoding the tlv because it does not contain the true(T)L(V).</para>
        /// <para>The method save user's life.</para>
        /// </summary>
        /// <param name="tlv">
        /// A TLV possiblily containing the true(V).
        /// </param>
        /// <returns>
        /// The true(V).
        /// </returns>
		public static byte[] GetValue(byte[] tlv)
		{
			// Strips one tag and length and returns the content without comparing the tag with any
			// type; trailing bytes are ignored, e.g. 04 02 11 22 33 returns 11 22.
			Asn1Stream str = new Asn1Stream(tlv);
			
			AsnTag tag = new AsnTag();
			tag.Decode(str);
			int a = tag.Encode().Length;
			
			AsnLength length = new AsnLength();
			length.Decode(str);
			int b = length.Encode().Length;
			
			byte[] ret = new byte[length.Length];
			str.Read(ret, 0, ret.Length);
			
			return ret;
		}
        /// <summary>
        /// <para>Get the bearing of actual data,without Tag or Length.</para>
        /// </summary>
        /// <param name="str">
        /// a byte array that represents the whole encodings of a ASN.1 type.
        /// </param>
        /// <returns>
        /// A byte array that is the content of the encodings.
        /// </returns>
		internal byte[] GenericDecode(Asn1Stream str)
		{
			this.prepareToDecode(str);
			// AsnLength.Decode already limits the length to the bytes left; a short read is still
			// treated as an invalid length.
			byte[] ret = new byte[this.length.Length];
			if (str.Read(ret, 0, ret.Length) != ret.Length)
				throw new AsnInvalidLengthValue();
			return ret;
		}
        /// <summary>
        /// <para>Encode a ASN.1 type with a null value.</para> 
        /// <para>Because Encode() requires a non-null value.</para>
        /// </summary>
		protected byte[] NullBerEncoding() {
            return combineEncodings(new byte[0]);
		}
        /// <summary>
        /// <para>Mark the ASN.1 type as an obsolete one.This flag is used when encoding a SET or when decoding a SET OF or a SEQUENCE OF.</para>
        /// </summary>
		internal virtual void SetObsolete()
		{
			this.isObsolete = true;
		}
	
		internal virtual bool IsObsolete
		{
			get{
			 	return this.isObsolete;
			}
		}
	}
}
