using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// <para>AsnBitString is an ASN.1 type which standards for an unlimited length of bits.</para>
    /// <para>AsnBitString has two representations.The one is a series of "0" or "1".</para>
    /// <para>The other is in hexadecimal.</para>
    /// </summary>
    public class AsnBitString : AsnType {        
        /// <summary>
        /// <para>A string represents AsnBitString with "0" or "1".
        /// When encode a AsnBitString value to the byte string, zero bits are added to the end of the last byte.
        /// such as content="0010",after encoding,
        /// we get 0010 0000 in binary system,32 in decimal,and 20 in hexadecimal.the number of unused bits is 4.</para>
        /// </summary>
        protected string content;
        public AsnBitString() : this(null) { }
        public AsnBitString(string content){
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 3);
            Value = content;
        }
        internal override bool AtDefault(){
             return false;
        }
        public override byte[] Encode() {
            if (content == null)
                throw new AsnUninitializedException();
            return combineEncodings(EncodeBits());
        }
        private byte[] EncodeBits() {
            byte readyData = 0;
            List<byte> l = new List<byte>();
            // The first content byte counts unused trailing bits, e.g. 13 bits give 3; an empty
            // string gives 0 and no further bytes.
            l.Add((byte)((8-content.Length%8)%8));

            char[] arr = content.ToCharArray();
            int i = 0;
            for (i=0; i<content.Length; i++) {
                if (arr[i] == '0')
                    readyData |= 0x00;
                else if (arr[i] == '1')
                    readyData |= 0x01;
                else
                    throw new AsnInvalidData();
                // Each bit is shifted in from the right, with no shift after the eighth, so the
                // first bit of each group ends up in the top position and the byte is flushed.
                if (i%8 == 7) {
                    l.Add(readyData);
                    readyData = 0;
                }
                else
                    readyData <<= 1;
            }
            // Pads the final partial byte with zero bits on the right, e.g. "0010" becomes 20 with
            // 4 unused bits.
            if (i%8 != 0) {
                for (int j=i; j%8!=7; j++)
                	readyData <<= 1;
                l.Add(readyData);
            }

            return l.ToArray();
        }
        /// <summary>
        /// <para>A string represents AsnBitString with "0" or "1".
        /// When encode a AsnBitString value to the byte string, zero bits are added to the end of the last byte.
        /// such as content="0010",after encoding,
        /// we get 0010 0000 in binary system,32 in decimal,and 20 in hexadecimal.the number of unused bits is 4.</para>
        /// </summary>
		public string Value
		{
            get{
				return content;
			}
            set {
	            content = value;
	        }
        }
        /// <summary>
        /// <para>An long integer represents value of AsnBitString.</para>
        /// </summary>
        public long ValueAsInteger {
            get
            {
                // The first character is the least significant bit, so "0010" reads as 4.
                List<char> l = new List<char>(Value.ToCharArray());
                l.Reverse();
                return Convert.ToInt64(new string(l.ToArray()),2);
            }
            set
            {
                // The setter writes no trailing zeros, so 4 becomes "001".
                List<char> l = new List<char>(Convert.ToString(value,2).ToCharArray());

                l.Reverse();
                Value = new string(l.ToArray());
            }
        }
        /// <summary>
        /// <para>An hexadecimal representation of value of AsnBitString.</para>
        /// </summary>
        /// <value>
        /// The hexedecimal string.
        /// </value>
        public string HexedecimalString {
            get {
                if (Value == null)
                    return null;
                
                string ret = "";
                char[] arr = content.ToCharArray();
                byte temp = 0;

				int i;
                // Every group of eight bits gives two hex digits, and the last group is padded
                // right with zeros, e.g. "0010" gives "20" and an empty string gives "00".
                for (i=0; i<arr.Length-8; i+=8) {
                    temp = Convert.ToByte(new string(arr, i, 8), 2);
                    ret += (temp<16 ? "0" : "") + Convert.ToString(temp,16);
                    ret += " ";
                }
                temp = Convert.ToByte(new string(arr, i, arr.Length-i).PadRight(8,'0'), 2);
                ret += (temp<16 ? "0" : "") + Convert.ToString(temp,16);
                return ret.ToLower();
            }
        }
        /// <summary>
        /// <para>An octet representation of value of AsnBitString.</para>
        /// </summary>
        /// <value>
        /// The octet string.
        /// </value>
        public byte[] OctetString {
            get {
                if (Value == null)
                    return null;

                List<byte> l = new List<byte>();
                // The getter rewrites content with the zero padding, so Value afterwards holds a
                // multiple of eight bits.
                if (content.Length % 8 != 0) {
                    int tmp = (content.Length / 8 + 1) * 8 - content.Length;
                    content =  content.PadRight(content.Length + tmp, '0');
                }
                char[] arr = content.ToCharArray();

                for (int i=0; i<arr.Length; i+=8) 
                    l.Add(Convert.ToByte(new string(arr, i, 8), 2));

                return l.ToArray();
            }
            set {
                if (value == null)
                {
                    // Null gives an empty bit string, not an unset one.
                    content = "";
                    return;
                }
                content = "";
                for (int i = 0; i < value.Length; i++) {
                    content += Convert.ToString(value[i],2).PadLeft(8,'0');
                }
            }
        }
        internal override void Decode (Asn1Stream str)
        {
            prepareToDecode(str);
            // The remaining length-1 bytes hold the bits, and this many bits are cut from the end,
            // e.g. content 04 20 gives "0010".
            byte unused = (byte)str.ReadByte();  // the first byte indicates the number of unused tailing bits in the last byte
            content = "";
            for (int i=1; i<length.Length; i++) {
                 content += Convert.ToString((byte)str.ReadByte(),2).PadLeft(8,'0');
            }
            content = content.Substring(0, content.Length - unused);
        }
		public override byte[] BerEncode(){
				if (content == null) {
					return combineEncodings(new byte[0]);
				}
				return combineEncodings(EncodeBits());
		}
	}
}
