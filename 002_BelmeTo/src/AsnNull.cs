using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// null value  
    /// Null deðeri
    /// </summary>
    public class AsnNull : AsnType
    {
        #region Constructors

        /// <summary>
        /// Contructs Asn segment for null
        /// deðeri null olan bir segment oluþturur
        /// </summary>
        public AsnNull()
        {
           
            // Universal primitive tag 5 is NULL; its content is always empty.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 5);

        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Encoding of the scheme  
        /// Kodlama methodu
        /// </summary>
        /// <returns>Encoded version of an instance</returns>
        public override byte[] Encode()
        {
            byte[] encoding = new byte[0];

            return combineEncodings(encoding);
        }

        /// <summary>
        /// Comparation of the default for Null 
        /// Null ile default kýyasý  
        /// </summary>
        /// <returns>always throws an error</returns>
        internal override bool AtDefault()
        {
            // NULL has no value to compare, so asking whether it is at its default is an error.
            throw new AsnForbiddenOperationException();
        }

        /// <summary>
        /// Decoding an encoded member
        /// </summary>
        /// <param name="octets">encoded member</param>
        /// <returns>decoded member</returns>
        internal override void Decode(Asn1Stream str)
        {
            prepareToDecode(str);
        }

        public override byte[] BerEncode()
        {
            return Encode();
        }

        #endregion
    }
}
