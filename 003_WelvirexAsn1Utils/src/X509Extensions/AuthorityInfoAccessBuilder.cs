/*
 * Builds the Authority Information Access extension (OID 1.3.6.1.5.5.7.1.1). The AccessDescription
 * entries are collected in a list and encoded in list order when ToExtension calls GetEncoded.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class AuthorityInfoAccessBuilder : ExtensionBuilder
    {
        protected override string Oid
        {
            get { return "1.3.6.1.5.5.7.1.1"; }
        }

        public AuthorityInfoAccessBuilder()
        {
            AccessDescriptions = new System.Collections.Generic.List<AccessDescription>();
        }


        /// <summary>
        /// Chains to the parameterless constructor so the list exists before criticality is set.
        /// </summary>
        public AuthorityInfoAccessBuilder(bool isCritical) : this()
        {
            IsCritical = isCritical;
        }

        public System.Collections.Generic.List<AccessDescription> AccessDescriptions { get; private set; }

        /// <summary>
        /// Reads the list at encode time, so entries added after construction are included.
        /// </summary>
        protected override byte[] GetEncoded()
        {
            BelmeTo.X509.AuthorityInfoAccessSyntax aias = new BelmeTo.X509.AuthorityInfoAccessSyntax();
            foreach (AccessDescription ad in AccessDescriptions)
            {
                aias.Add(ad.ToAsn());
            }
            return aias.Encode();
        }
    }
}
