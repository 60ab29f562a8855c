/*
 * Models an ASN.1 sequence of a required ESSCertID list followed by an optional PolicyInformation
 * list, with both registered as members of the base sequence.
 */
using BelmeTo.X509;

namespace BelmeTo.CMS
{
    public class SigningCertificate
        : AsnSequence
    {
         private AsnSequenceOf<ESSCertID> certs;
         private AsnSequenceOf<PolicyInformation> policies;

         public AsnSequenceOf<ESSCertID> Certs
         {
             get { return certs; }
         }

         public AsnSequenceOf<PolicyInformation> Policies
         {
             get { return policies; }
         }

        public SigningCertificate() : base()
        {
            certs = new AsnSequenceOf<ESSCertID>();

            policies = new AsnSequenceOf<PolicyInformation>();
            // Only policies is flagged optional; certs stays required.
            policies.SetAsOptional();

            // The add order sets member order, so certs comes before policies.
            members.Add(certs);
            members.Add(policies);
        }
    }
}
