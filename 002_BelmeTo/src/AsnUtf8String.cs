using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// UTF 8 character encoded format
    /// UTF 8 encode formatýnda karakter dizisi
    /// </summary>
    public class AsnUtf8String : AsnString
    {
        #region constructors

        public AsnUtf8String()
        {
            // Universal primitive tag 12 is UTF8String.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 12);
        }


        public AsnUtf8String(string val)
            : this()
        {
            this.val = val;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Encoding of value
        /// kodlayan metod
        /// </summary>
        /// <param name="data">values</param>
        /// <returns>encodede bytes</returns>
        protected override string getString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// encodes a string input with to stream to byte array
        /// verilen string giriþi QueueStream'e kodlar
        /// </summary>
        /// <param name="s">string input</param>
        /// <returns>encoded bytes</returns>
        protected override byte[] getBytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        #endregion
    }
}
