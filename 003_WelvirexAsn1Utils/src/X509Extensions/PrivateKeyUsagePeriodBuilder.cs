/*
 * Builds the private key usage period extension from two optional dates. The dates can be set
 * through the constructor or the setters, in any order, before encoding. GetEncoded copies only
 * the dates that were set, so either bound may be left out.
 */
using System;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class PrivateKeyUsagePeriodBuilder:ExtensionBuilder
    {
        /// <summary>
        /// Null means the bound was never set, and GetEncoded then skips it.
        /// </summary>
        DateTime? notAfter = null;
        DateTime? notBefore = null;

        public PrivateKeyUsagePeriodBuilder(bool isCritical)
        {
            this.IsCritical = isCritical;
        }

        /// <summary>
        /// Note the parameter order: notBefore comes before notAfter.
        /// </summary>
        public PrivateKeyUsagePeriodBuilder(bool isCritical, DateTime notBefore, DateTime notAfter)
            : this(isCritical)
        {
            this.notAfter = notAfter;
            this.notBefore = notBefore;
        }

        /// <summary>
        /// A later call overwrites the earlier date; the last value set is the one encoded.
        /// </summary>
        public void SetNotAfter(DateTime date)
        {
            this.notAfter = date;
        }

        public void SetNotBefore(DateTime date)
        {
            this.notBefore = date;
        }

        protected override string Oid
        {
            // Standard OID of the privateKeyUsagePeriod extension.
            get { return "2.5.29.16"; }
        }
        
        protected override byte[] GetEncoded() 
        {
            PrivateKeyUsagePeriod p = new PrivateKeyUsagePeriod();
            if (notAfter.HasValue)
            {
                p.NotAfter.Value = notAfter.Value;
            }

            if (notBefore.HasValue)
            {
                p.NotBefore.Value = notBefore.Value;
            }

            return p.Encode();
        }
    }
}
