using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// ASN.1 SEQUENCE holding certificate IDs (version 2, RFC 5035), then optional policy
    /// information.
    /// </summary>
    public class SigningCertificateV2
        : AsnSequence
    {
        private AsnSequenceOf<ESSCertIDv2> certs;
        /// <summary>
        /// policies has no accessor. Because it is optional, it is omitted when absent.
        /// </summary>
        private AsnSequenceOf<PolicyInformation> policies;

        public AsnSequenceOf<ESSCertIDv2> Certs
        {
            get { return certs; }
        }

        public SigningCertificateV2() : base()
        {
            certs = new AsnSequenceOf<ESSCertIDv2>();

            policies = new AsnSequenceOf<PolicyInformation>();
            policies.SetAsOptional();

            // certs precedes policies, as the definition requires.
            members.Add(certs);
            members.Add(policies);
        }
    }
}
