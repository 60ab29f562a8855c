/*
 * Lists certificates as a required sequence of OtherCertID entries, followed by an optional
 * sequence of PolicyInformation entries.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class OtherSigningCertificate : AsnSequence
    {
        private AsnSequenceOf<OtherCertID> certs = new AsnSequenceOf<OtherCertID>();
        public AsnSequenceOf<OtherCertID> Certs
        {
            get { return certs; }
        }
        private AsnSequenceOf<PolicyInformation> policies = new AsnSequenceOf<PolicyInformation>();
        public AsnSequenceOf<PolicyInformation> Policies
        {
            get { return policies; }
        }

        public OtherSigningCertificate()
            : base()
        {
            // Only the policy list is optional; the certificate list is not marked optional.
            policies.SetAsOptional();
            members.Add(certs);
            members.Add(policies);
        }

    }
}
