/*
 * Wraps one library policy mapping that pairs an issuer-domain policy OID with a subject-domain
 * policy OID, both fixed in the constructor.
 */
using BelmeTo.X509;
namespace Welvirex.Asn1Utils.X509Extensions
{
    public class PolicyMapping
    {
        BelmeTo.X509.PolicyMapping pm;
        public PolicyMapping(string issuerDomainPolicy, string subjectDomainPolicy)
        {
            pm = new BelmeTo.X509.PolicyMapping();
            pm.IssuerDomainPolicy.Value = issuerDomainPolicy;
            pm.SubjectDomainPolicy.Value = subjectDomainPolicy;
        }

        /// <summary>
        /// Returns the wrapped instance itself, not a copy.
        /// </summary>
        internal BelmeTo.X509.PolicyMapping ToAsn()
        {
            return pm;
        }
    }
}
