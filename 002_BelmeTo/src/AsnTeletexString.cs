using System;
using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Teletex string makes use of Teletex characater set supplied at CITT standard
    /// CITT standartlarýndaki Teletex alfabesini kullanýr
    /// </summary>
    public class AsnTeletexString : AsnString
    {
        #region Constructors

        /// <summary>
        /// Constructs a teletex string from A.S.N. schemes 
        /// A.S.N. Teletex karakter dizisi oluþturur
        /// </summary>
        public AsnTeletexString()
        {
            // Universal primitive tag 20 is TeletexString; converting its text is not supported,
            // so Encode and Decode throw.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 20);

            val = null;
            hasDefault = false;

        }
        #endregion

        #region Interface implementations Stubs

        /// <summary>
        /// Encoding of value | STUB
        /// kodlayan metod | STUB
        /// </summary>
        /// <param name="data">values</param>
        /// <returns>encodede bytes</returns>
        protected override string getString(byte[] data)
        {
            // Decoding a TeletexString always fails here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// encodes a string input with to stream to byte array | STUB
        /// verilen string giriþi QueueStream'e kodlar | STUB
        /// </summary>
        /// <param name="s">string input</param>
        /// <returns>encoded bytes</returns>
        protected override byte[] getBytes(string s)
        {
            // Encoding a TeletexString always fails here.
            throw new NotSupportedException();
        }

        #endregion


    }
}
