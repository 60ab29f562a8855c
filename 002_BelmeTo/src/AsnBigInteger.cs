using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo {
	/// <summary>
	/// <para>An Asn.1 integer type.</para>
	/// <para>When precise value of a certain integer is not needed,AsnBigInteger seems preferable,because it supports BIG integer with more octets.</para>
	/// <para>the story is quite different when performing operations such as '+' '-'.If precise value is needed AsnInteger is a better choice.</para>
	/// </summary>
	public class AsnBigInteger : AsnType {
		/// <summary>
		/// <para>A string that represents  an integer with hexadecimal encoding rule.</para> 
		/// <para>The string may contain blank characters in random intervals but is case-insensitive.</para>
		/// <para>The string is endianness-sensitive,the first(leftmost) character must not be blank.</para>
		/// </summary>
		private string integer;
		/// <summary>
		/// <para>The default value.</para>
		/// </summary>
		private string def;
        /// <summary>
        /// <para>Construct a AsnBigInteger.</para>
        /// </summary>
		public AsnBigInteger() : this(null)
        {
			this.hasDefault = false;
		}
        /// <summary>
        /// <para>Construct a AsnBigInteger</para>
        /// </summary>
        /// <param name="integer">
        /// An string that represants an integer needing to be encoded with hexdemical encoding rule.
        /// </param>
		public AsnBigInteger(string integer)
		{
			// Null means unset. The initial value also becomes the default that AtDefault compares
			// with.
			this.integer = (integer == null) ? null : formatInputString(integer);
			this.def = this.integer;
			
			this.tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 2);
			this.hasDefault = true;
		}
		internal override bool AtDefault()
		{
			// With no default (or nothing decoded yet) this is false,
			// so a SEQUENCE can report the unmatched tag of a required integer.
			return this.def != null && this.def.Equals(this.integer);
		}

        /// <summary>
        /// <para>Check validity of string format of the input.</para>
        /// <para>Validiy : without any charactor except hexdemical encoding string's allowable charactors.</para>
        /// </summary>
        /// <param name="input">
        /// The input string that is going to be checked.
        /// </param>
        /// <returns>
        /// A string that contains only hexdemical encoding string's allowable charactors.
        /// </returns>
        private string formatInputString(string input)
		{
			// Only spaces are removed; tabs or other whitespace fail the digit check and throw
			// AsnInvalidData. At least one hex digit is required, because the first character is
			// read below.
			char[] newInput = input.Replace(" ", "").ToUpper().ToCharArray();
			string ret = null;
			
			foreach (char c in newInput)
                if (!(('0' <= c && c <= '9') || ('A' <= c && c <= 'F') || ('a' <= c && c <= 'f')))
                    throw new AsnInvalidData();

            int n = 0;
			// A first digit 8 to F gets no zero in front, so "80" encodes as the single byte 80
			// and has its sign bit set.
			if (newInput[0] != '0')
			{
				ret = new string(newInput);
			}
			else
			{
                // A run of leading zeros collapses to one digit before padding, e.g. "000A" gives
                // "0a" and "0000" gives "00". That zero is dropped when the next digit leaves the
                // sign bit clear, so "012" gives "12" and the integer stays minimal.
                for (int i = 1; i < newInput.Length; i++) {
                    if (newInput[0] != newInput[i])
                        break;
                    n = i;
                }
				if(n + 1 < newInput.Length && (Convert.ToByte(new string(newInput[n+1],1),16)^Convert.ToByte(new string(newInput[n],1),16)) < 0x8)
	            {//maintain the first sign bit
	                ret = new string(newInput, n+1,newInput.Length-n-1);
	            }
	            else
	            {
	                ret = new string(newInput, n, newInput.Length - n);
	            }
			}
			
			// Pads to whole bytes, e.g. "ABC" becomes "0abc".
			if (ret.Length%2 == 1) // odd
				ret = ret.Insert(0, "0");
			
			return ret.Trim().ToLower();
		}
        
        /// <summary>
        /// <para>Transform a string that represents an integer with hexadecimal encoding rule to a byte-array.</para>
        /// </summary>
        /// <param name="input">
        /// A string that represents an integer with hexadecimal encoding rule and is going to be transformed.
        /// </param>
        /// <returns>
        /// The after-transforming byte-array.
        /// </returns>
		private byte[] fromStringToByteArray(string input)
		{
			// Takes two digits per byte, so the string must have even length once spaces are
			// removed.
			char[] strArr = input.Replace(" ", "").ToCharArray();
			List<byte> l = new List<byte>();
			for (int i = 0; i < strArr.Length; i += 2)
				l.Add(Convert.ToByte(new string(strArr, i, 2), 16));
			return l.ToArray();
		}
        /// <summary>
        /// <para>Transform byte-array to string that represents an integer with hexadecimal encoding rule</para>
        /// </summary>
        /// <param name="input">
        /// A byte-array that is going to be transformed.
        /// </param>
        /// <returns>
        /// The after-transforming string.
        /// </returns>
		private string fromByteArrayToString(byte[] input)
		{
			// Produces space-separated lowercase pairs, e.g. {0x0A, 0xFF} gives "0a ff". This form
			// differs from the unspaced form that formatInputString gives, which matters for
			// AtDefault's string comparison.
			string ret = "";
			for (int i = (input.Length-1); i >= 0; i--) {
                ret = (input[i]<16 ? "0" : "") + Convert.ToString(input[i],16) + " " + ret;
            }
			ret  = ret.Trim().ToLower();
			return ret;
		}

        /// <summary>
        /// <para>Encode AsnBigInteger object to Value byte-array.</para>
        /// </summary>
        /// <returns>
        /// A byte array that is the encoding result.
        /// </returns>
		public override byte[] Encode()
		{
			if (this.integer == null)
				throw new AsnUninitializedException();
			byte[] t = fromStringToByteArray(this.integer);
			return combineEncodings(t);
		}
        /// <summary>
        /// <para>A string represents the value of a integer in hexadecimal.</para>
        /// <para>The string may contain blank characters in random lengths.It's capitalized insensitive.</para>
        /// </summary>
		public string Value{
			get {
				return this.integer;
			}
			set {
				this.integer = formatInputString(value);
			}
		}
        /// <summary>
        /// <para>Get or set the value of AsnBigInteger as an octet string.</para>
        /// </summary>
		public byte[] OctetString{
			get {
				if (this.integer == null)
					return null;
				return fromStringToByteArray(this.integer);
			}
			set {
                // Null clears the value back to unset.
                if (value == null)
                {
                    this.integer = null;
                    return;
                }
				this.integer = fromByteArrayToString(value);
			}
		}
				
        ///<inher-doc/>
        ///<AsnBigInteger.decode>
        ///     <case> 
        ///         <type> normal </type>
        ///         <output>  the decoding value</output>
        ///     </case>
        ///     <case> 
        ///         <type> abnormal </type>
        ///         <reason> the value part is null.</reason>
        ///         <output> length is 0 after fromByteArrayToString</output>
        ///     </case>
        /// </AsnBigInteger.decode>
        internal override void Decode (Asn1Stream str)
		{
			// Content bytes are kept as they are, including any leading 00; empty content gives an
			// empty string.
			byte[] t = GenericDecode(str);
			this.integer = fromByteArrayToString(t);
		}
		public override byte[] BerEncode(){
				if (this.integer == null) {
					return combineEncodings(new byte[0]);
				}
				byte[] t = fromStringToByteArray(this.integer);
				return combineEncodings(t);
		}
	}
}
