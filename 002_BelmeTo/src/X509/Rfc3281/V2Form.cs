/*
 * Names an issuer through three optional members: untagged GeneralNames, a base certificate
 * IssuerSerial under implicit context-specific [0] and an ObjectDigestInfo under implicit [1].
 */
using BelmeTo.CMS;

namespace BelmeTo.X509.Rfc3281
{
    public class V2Form : AsnSequence
    {
        private GeneralNames issuerName = new GeneralNames();

        public GeneralNames IssuerName
        {
            get { return issuerName; }
        }
        private IssuerSerial baseCertificateID = new IssuerSerial();

        public IssuerSerial BaseCertificateID
        {
            get { return baseCertificateID; }
        }
        private ObjectDigestInfo objectDigestInfo = new ObjectDigestInfo();

        public ObjectDigestInfo ObjectDigestInfo
        {
            get { return objectDigestInfo; }
        }

        public V2Form()
            : base()
        {
            // All three members are optional, so an empty V2Form is a valid value; the untagged
            // issuer names come first.
            this.issuerName.SetAsOptional();
            this.baseCertificateID.SetAsOptional();
            this.objectDigestInfo.SetAsOptional();
            this.baseCertificateID.SetImplicitTagged(BelmeTo.AsnClass.Context_Specific, 0);
            this.objectDigestInfo.SetImplicitTagged(BelmeTo.AsnClass.Context_Specific, 1);
            this.members.Add(issuerName);
            this.members.Add(baseCertificateID);
            this.members.Add(objectDigestInfo);
        }
    }
}
