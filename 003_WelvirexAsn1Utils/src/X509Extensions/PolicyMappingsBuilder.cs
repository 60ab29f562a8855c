/*
 * Builds the policy mappings extension from a list the caller fills. Each PolicyMapping's wrapped
 * object is added to one sequence in list order, and that sequence's encoding becomes the
 * extension value.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class PolicyMappingsBuilder : ExtensionBuilder
    {
        public PolicyMappingsBuilder(bool isCritical)
        {
            this.IsCritical = isCritical;
            this.PolicyMappings = new List<PolicyMapping>();
        }

        public List<PolicyMapping> PolicyMappings { get; private set; }

        protected override string Oid
        {
            // Standard OID of the policyMappings extension.
            get { return "2.5.29.33"; }
        }

        protected override byte[] GetEncoded()
        {
            BelmeTo.X509.PolicyMappings pm = new BelmeTo.X509.PolicyMappings();
            foreach (PolicyMapping p in this.PolicyMappings)
            {
                pm.Add(p.ToAsn());
            }
            return pm.Encode();
        }
    }
}
