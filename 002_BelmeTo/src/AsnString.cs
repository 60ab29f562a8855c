using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Generic math class of Asn strings, segments holds characters
    /// Karakter dizilerinin jeneriði olan sýnýf
    /// </summary>
    public abstract class AsnString : AsnType
    {
        /// <summary>
        /// encoded string caller methods 
        /// kodlanmýþ string 
        /// </summary>
        /// <param name="data">data got to encode</param>
        /// <returns>encoded version</returns>
        protected abstract string getString(byte[] data);

        /// <summary>
        /// encodes a string input with to stream to byte array
        /// string giriþi byte array'e kodlar
        /// </summary>
        /// <param name="s">string input</param>
        /// <returns>encoded bytes</returns>
        protected abstract byte[] getBytes(string s);

        #region DataMembers

        /// <summary>
        /// Null means unset; Encode throws on it, while BerEncode writes the null BER form instead.
        /// </summary>
        protected string val;

        #endregion

        #region Interface implementations
        
        /// <summary>
        /// value getter
        /// deðer getteri
        /// </summary>
        public string Value
        {
            get
            {
                return val;
            }

            set
            {
                val = value;
            }
        }

        internal override bool AtDefault()
        {
            // No value is compared here; it returns only whether the instance was set up with a
            // default.
            return hasDefault;
        }

        public override byte[] Encode()
        {
            if (val == null)
                throw new AsnUninitializedException();
            byte[] contentBytes = getBytes(val);
            byte[] output = combineEncodings(contentBytes);

            return output;
        }

        public override byte[] BerEncode()
        {
            if (val == null)
                return NullBerEncoding();
            byte[] contentBytes = getBytes(val);
            byte[] output = combineEncodings(contentBytes);

            return output;
        }

        internal override void Decode(Asn1Stream str)
        {
            byte[] tmp = GenericDecode(str);
            // The derived class decides how the content bytes become text.
            val = getString(tmp);
        }

        #endregion
    }
}
