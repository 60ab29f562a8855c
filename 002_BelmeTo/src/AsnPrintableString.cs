using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Printable strings usually contains English alphabetical characters in addition to Latin-1 character set
    /// Yazýlabilir karakter dizileri
    /// </summary>
    public class AsnPrintableString : AsnString
    {
        #region Constructors

        /// <summary>
        /// Constructs printable string type instance
        /// Yazýlabilir karakter dizisi oluþturur
        /// </summary>
        public AsnPrintableString()
        {
            // Universal primitive tag 19 is PrintableString.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 19);

            val = null;
            hasDefault = false;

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
            // ASCII decoding turns any byte above 0x7F into a substitution character.
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// encodes a string input with to stream to byte array
        /// verilen string giriþi QueueStream'e kodlar
        /// </summary>
        /// <param name="s">string input</param>
        /// <returns>encoded bytes</returns>
        protected override byte[] getBytes(string s)
        {
            // ASCII encoding writes '?' for characters outside 7-bit ASCII.
            return Encoding.ASCII.GetBytes(s);
        }

        #endregion


    }
}
