using System;
using BelmeTo;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    /// <summary>
    /// Issuer alternative name extension; the names and their encoding come from the base builder.
    /// </summary>
    public class IssuerAlternativeNameBuilder : AlternativeNameBuilder
    {
        /// <summary>
        /// Init the issuer alternative name builder.
        /// </summary>
        /// <param name="isCritical">critical</param>
        public IssuerAlternativeNameBuilder(Boolean isCritical) : base(isCritical)
        { 
            
        }

        protected override string Oid
        {
            get { return "2.5.29.18"; }
        }
    }
}
