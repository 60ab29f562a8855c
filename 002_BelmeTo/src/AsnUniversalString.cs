using System;
using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Universal string which contains all of the universe charactors 
    /// Tüm karakterlerin dahil olduðu universal karakter dizisi
    /// </summary>
    public class AsnUniversalString : AsnString
    {
        #region Constructors

        /// <summary>
        /// Constructs an universal string value type 
        /// Boþ universal karakter dizisi oluþturur
        /// </summary>
        public AsnUniversalString()
        {
            // Universal primitive tag 28 is UniversalString; converting its text is not supported,
            // so Encode and Decode throw.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 28);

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
            // Decoding a UniversalString always fails here.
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
            // Encoding a UniversalString always fails here.
            throw new NotSupportedException();
        }

        #endregion


    }
}
