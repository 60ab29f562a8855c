/*
 * Unlike the other attribute wrappers, keeps the three parts of a content reference as plain
 * properties. A ContentReference structure is built from them only when Value is read, so changes
 * made after construction show up in the encoding.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    public class ContentReferenceAttr : Pkcs9Attribute
    {
        private string contentType;
        private byte[] signedContentIdentifier;
        private byte[] originatorSignatureValue;

        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public byte[] SignedContentIdentifier
        {
            get { return signedContentIdentifier; }
            set { signedContentIdentifier = value; }
        }

        public byte[] OriginatorSignatureValue
        {
            get { return originatorSignatureValue; }
            set { originatorSignatureValue = value; }
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.10"; }
        }

        /// <summary>
        /// Each read creates and encodes a new structure. All three properties should be set first,
        /// because none of them is checked for null here.
        /// </summary>
        protected override byte[] Value
        {
            get
            {
                ContentReference asn = new ContentReference();
                asn.ContentType.Value = contentType;
                asn.SignedContentIdentifier.Octet = signedContentIdentifier;
                asn.OriginatorSignatureValue.Octet = originatorSignatureValue;
                return asn.Encode();
            }
        }

        public ContentReferenceAttr() { }

        /// <summary>
        /// Assigns through the properties, which gives the same state as the parameterless
        /// constructor followed by setting each property.
        /// </summary>
        public ContentReferenceAttr(string contentType, byte[] signedContentIdentifier, byte[] originatorSignatureValue)
        {
            this.ContentType = contentType;
            this.SignedContentIdentifier = signedContentIdentifier;
            this.OriginatorSignatureValue = originatorSignatureValue;
        }
    }
}
