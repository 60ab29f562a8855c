using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
	/// Tag in ASN.1 indicating the type of data.
    /// 
	/// </summary>
	public class AsnTag
	{
		private AsnClass asnClass;

		private AsnStructure structure;

		private int tagNumber = -1;

        /// <summary>
        /// <para>Construct a AsnTag object</para>
        /// </summary>
        /// <param name="c">
        /// The ASN.1 Tag class.
        /// </param>
        /// <param name="s">
        /// The ASN.1 structure of the TLV that the AsnTag belongs to.
        /// </param>
		/// <param name="tag">
        /// The decoding Tag number.The range of tag is 0 to 65536.
		/// </param>
		/// <returns>
		/// None.
		/// </returns>
		public AsnTag(AsnClass c, AsnStructure s, int tag)
		{
			this.asnClass = c;
			this.structure = s;
			this.TagNumber = tag;
		}
        /// <summary>
        /// <para>Construct a AsnTag object</para>
        /// </summary>
		public AsnTag() {
			this.asnClass = AsnClass.Universal;
			this.structure = AsnStructure.Primitive;
			this.tagNumber = 0;
		}
        /// <summary>
        /// <para>Encode the AsnTag to a byte-array according to the encoding rule of ASN.1.</para>
        /// </summary>
        /// <returns>
        /// A byte-array which is the encoding of the AsnTag.
        /// </returns>
		public byte[] Encode()
		{
			// Universal class with tag number 0 is treated as an unset tag.
			if (this.tagNumber == 0 && (int)this.asnClass == 0x00)
				throw new AsnUninitializedException();

			if (this.tagNumber > 65536 && this.tagNumber < 0)
				throw new AsnOutofRangeException();

			byte[] ret;
			// Tag numbers 0 to 30 go in the low five bits of the first byte; 31 there means the
			// number follows in further bytes.
			if (this.tagNumber < 31) {	// one byte is enough.
				ret = new byte[1];
				ret [0] = (byte)((byte)this.asnClass | (byte)this.structure | this.tagNumber);
			} else if (this.tagNumber < 128) {	// two bytes are enough.
				ret = new byte[2];
				ret[1] = 0;
				ret[1] = (byte)(this.tagNumber & 0x7f);
				ret[0] = (byte)((byte)this.asnClass | (byte)this.structure | 0x1f);
			} else {	// more bytes are needed.
				// Larger numbers use two base-128 bytes with the high bit set on the first, e.g.
				// 200 gives 1F 81 48.
				ret = new byte[3];
				ret[2] = (byte)(this.tagNumber & 0x7f);
				ret[1] = (byte)(0x80 | (byte)((this.tagNumber & (0xff << 7)) >> 7));
				ret[0] = (byte)((byte)this.asnClass | (byte)this.structure | 0x1f);
			}
			return ret;
		}
        /// <summary>
		/// <para>An int that is the tag number of a ASN.1 type,the range of it is 0 to 65536.</para>
        /// </summary>
		public int TagNumber
		{
			get {
				return this.tagNumber;
			}
			private set {
				// The constructor assigns the class before this setter, so this check sees the new
				// class and refuses universal tag 0.
				if (value == 0 && (int)this.asnClass == 0x00)
					throw new AsnUninitializedException();

				if (value > 65536 && value < 0)
					throw new AsnOutofRangeException();

				this.tagNumber = value;
			}
		}
		/// <summary>
		/// <para>AsnClass that is the class of a ASN.1 type.</para>
		/// </summary>
		public AsnClass Class
		{
			get{
				return this.asnClass;
			}
		}
		/// <summary>
		/// <para>AsnStructure that is the structure of a ASN.1 TLV.</para>
		/// </summary>
		public AsnStructure Structure
		{
			get{
				return this.structure;
			}
		}
		/// <summary>
		/// <para>Represents the current class ,structure and tag number in a formatted string.</para>
		/// </summary>
		/// <returns>
		/// The string represents the AsnTag.
		/// </returns>
		public override string ToString ()
		{
			
				return "[" + this.asnClass.ToString () + "|" + this.structure.ToString () + "|" + this.tagNumber.ToString () + "]";
		}
        /// <summary>
        /// <para>Decode a Asn1Stream to a AsnTag.</para>
        /// <para>e.g.</para>
        /// <para>the stream "1C 03 23 2f 41" is encoded from a no-tag &lt; universal,primitive,28&gt; TLV.</para>
        /// <para>then we get the AsnTag &lt;Universal,Primitive,28&gt;.</para>
        /// </summary>
        /// <param name="str">
        /// a byte array that represents the encoded AsnTag.
        /// </param>
		internal void Decode(Asn1Stream str)
		{
			byte head = (byte)str.ReadByte();
			// The masked bits are cast without shifting, so AsnClass and AsnStructure values must
			// sit at these bit positions for Encode to rebuild the same byte.
			this.asnClass = (AsnClass)(head & (0x03 << 6));
			this.structure = (AsnStructure)(head & (0x01 << 5));
			if ((head & 0x1f) == 0x1f) // next byte
			{
				this.tagNumber = 0;
				// Multi-byte tag number: seven bits per byte, most significant first, ending at
				// the first byte with the high bit clear.
				while (true) {
					head = (byte)str.ReadByte();
					this.tagNumber |= head & 0x7f;
					if ((byte)(head & 0x80) == 0)
						break;
					this.tagNumber <<= 7;
				}
			}
			else // tag number < 32
				this.tagNumber = head & 0x1f;
		}
        /// <summary>
        /// <para>Decode a Asn1Stream to a AsnTag.</para>
		/// <para>Don't move the index of the Asn1sStream.</para>
        /// <para>e.g.</para>
        /// <para>the stream "1C 03 23 2f 41" is encoded from a no-tag &lt; universal,primitive,28&gt; TLV.</para>
        /// <para>then we get the AsnTag &lt;Universal,Primitive,28&gt;.</para>
        /// </summary>
        /// <param name="str">
        /// a byte array that represents the encoded AsnTag.
        /// </param>
		internal void DecodeWithoutPopping(Asn1Stream str)
		{
			// Reads the tag like Decode but restores the position, so the next element's tag can
			// be inspected without consuming it.
			if (str.Position == str.Length)
				throw new AsnOutofRangeException();

			long position = str.Position;
			byte head = (byte)str.ReadByte();
			this.asnClass = (AsnClass)(head & (0x03 << 6));
			this.structure = (AsnStructure)(head & (0x01 << 5));
			if ((head & 0x1f) == 0x1f) // next byte
			{
				this.tagNumber = 0;
				while (true) {
					head = (byte)str.ReadByte();
					this.tagNumber |= head & 0x7f;
					if ((byte)(head & 0x80) == 0)
						break;
					this.tagNumber <<= 7;
				}
			}
			else // tag number < 32
				this.tagNumber = head & 0x1f;
			str.Position = position;
		}
	
		/// <summary>
		/// Reads the next tag and compares it with this one; on a mismatch the stream position and
		/// this tag's fields are restored before throwing.
		/// </summary>
		internal void MatchTag(Asn1Stream str)
		{
			AsnClass c = this.asnClass;
			AsnStructure s = this.structure;
			int tag = this.tagNumber;
			long position = str.Position;
			Decode(str);	// reads class, structure and tag number from the stream.
			
			if (this.asnClass != c || this.structure != s || this.tagNumber != tag) {
				str.Position = position; // roll back
				AsnStructure found = this.structure;
				this.asnClass = c;
				this.structure = s;
				this.tagNumber = tag;
				throw (new AsnUnmatchException(new AsnTag(this.asnClass, found, this.tagNumber), new AsnTag(c, s, tag)));
			}
		}
	}
}
