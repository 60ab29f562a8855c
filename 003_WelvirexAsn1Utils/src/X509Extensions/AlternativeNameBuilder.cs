/*
 * Collects alternative names in a caller-filled list and encodes them as one
 * SubjectAlternativeName sequence for the extension value. Each name is turned into its ASN.1 form
 * through ToAsn in list order. The class does not supply an extension OID, so each subclass must
 * provide one.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public abstract class AlternativeNameBuilder : ExtensionBuilder
    {
        public List<AlternativeName> AlternativeNames { get; private set; }

        public AlternativeNameBuilder()
        {
            this.AlternativeNames = new List<AlternativeName>();
        }

        public AlternativeNameBuilder(bool isCritical)
            : this()
        {
            IsCritical = isCritical;            
        }

        /// <summary>
        /// Builds a new sequence on every call, so names added later show up in the next encoding.
        /// </summary>
        protected override byte[] GetEncoded()
        {
            SubjectAlternativeName san = new SubjectAlternativeName();
            foreach (AlternativeName element in this.AlternativeNames)
            {
                san.Add(element.ToAsn());
            }
            return san.Encode();
        }
    }
}
