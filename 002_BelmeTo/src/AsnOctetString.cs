using System;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Byte array segment  
    /// Byte dizi segmenti 
    /// </summary>
    public class AsnOctetString : AsnType
    {
        #region Datamembers

        private byte[] octet;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Constructs Asn byte array segment   
        /// Nesne oluþturur
        /// </summary>
        public AsnOctetString()
            :this(null)
        {
            // Octet is a cloning property, so callers never share the backing array through it.
            octet = null;
        }


        /// <summary>
        /// Constructs Asn byte array segment with specific value  
        /// Deðer degiþkeni atanmýþ nesne oluþturur
        /// </summary>
        /// <param name="input">value</param>
        public AsnOctetString(byte[] input)
        {
            // Universal primitive tag 4 is OCTET STRING; the constructor stores the given array
            // itself, without a copy.
            tag = new AsnTag(AsnClass.Universal,AsnStructure.Primitive,4);
            octet = input;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// always gives out false  
        /// daima false döndürür
        /// </summary>
        /// <returns>false</returns>
        internal override bool AtDefault()
        {
            return false;
        }

        /// <summary>
        /// asn1 byte array property 
        /// asn1 byte dizi property
        /// </summary>
        public byte[] Octet
        {
            get
            {
                if (octet == null)
                    return null;
                // A copy is returned so callers cannot change the stored bytes.
                return (byte[]) octet.Clone();
            }

            set
            {
                if (value == null)
                    octet = null;
                else
                    octet = (byte[])value.Clone();
            }
        }


        /// <summary>
        /// Encoding scheme of Asn for Octets
        /// </summary>
        /// <returns>Encoded version of an instance</returns>
        public override byte[] Encode()
        {
            if (octet == null)
                throw new AsnUninitializedException();
            byte[] outp = combineEncodings(octet);

            return outp;
        }

        /// <summary>
        /// Decoding to segment 
        /// Segmenti çözme metodu
        /// </summary>
        /// <param name="input">encoded bytes</param>
        /// <returns>decoded bytes</returns>
        internal override void Decode(Asn1Stream str)
        {
            byte[] tmp = GenericDecode(str);
            octet = tmp;
        }

        public override byte[] BerEncode()
        {
            // Unlike Encode, the BER form accepts a missing value and writes empty content.
            return octet == null ? combineEncodings(new byte[0]) : combineEncodings(octet);
        }

        #endregion

    }
}
