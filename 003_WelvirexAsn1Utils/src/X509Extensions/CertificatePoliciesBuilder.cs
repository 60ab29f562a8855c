using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class CertificatePoliciesBuilder : ExtensionBuilder
    {
        /// <summary>
        /// Chains to the parameterless constructor so PolicyInfos exists before criticality is set.
        /// </summary>
        public CertificatePoliciesBuilder(bool isCritical) : this()
        {
            IsCritical = isCritical;
        }


        public CertificatePoliciesBuilder()
        {
            PolicyInfos = new List<PolicyInfo>();
        }

        protected override string Oid
        {
            get { return "2.5.29.32"; }
        }

        public List<PolicyInfo> PolicyInfos { get; private set; }

        protected override byte[] GetEncoded()
        {
            CertificatePolicies polInfos = new CertificatePolicies();
            foreach (var polInfo in PolicyInfos)
            {
                polInfos.Add(polInfo.ToPolicyInformation());
            }
            return polInfos.Encode();
        }
    }
}
