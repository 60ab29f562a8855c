/*
 * References signed content through three required members: its content type, its content
 * identifier and the originator's signature value as an octet string. Each member is created with
 * the object and registered in this order, so callers set values through the getters.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class ContentReference : AsnSequence
    {
        private ContentType contentType = new ContentType();
        public ContentType ContentType
        {
            get { return contentType; }
        }
        private ContentIdentifier signedContentIdentifier = new ContentIdentifier();
        public ContentIdentifier SignedContentIdentifier
        {
            get { return signedContentIdentifier; }
        }
        private AsnOctetString originatorSignatureValue = new AsnOctetString();
        public AsnOctetString OriginatorSignatureValue
        {
            get { return originatorSignatureValue; }
        }

        public ContentReference()
            : base()
        {
            members.Add(contentType);
            members.Add(signedContentIdentifier);
            members.Add(originatorSignatureValue);
        }
    }
}
