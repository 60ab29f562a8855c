/*
 * Refers to a certificate by a required OtherHash and an optional IssuerSerial, registered hash
 * first.
 */
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class OtherCertID : AsnSequence
    {
        private OtherHash otherCertHash = new OtherHash();
        public OtherHash OtherCertHash
        {
            get { return otherCertHash; }
        }
        private IssuerSerial issuerSerial = new IssuerSerial();
        public IssuerSerial IssuerSerial
        {
            get { return issuerSerial; }
        }


        public OtherCertID()
            : base()
        {
            // When absent, the hash is the sole reference to the certificate.
            issuerSerial.SetAsOptional();
            members.Add(otherCertHash);
            members.Add(issuerSerial);
        }
    }
}
