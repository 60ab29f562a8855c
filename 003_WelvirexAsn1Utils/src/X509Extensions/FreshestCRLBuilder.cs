using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    /// <summary>
    /// Freshest CRL (delta CRL location) extension; it shares the distribution point encoding.
    /// </summary>
    public class FreshestCRLBuilder : DistributionPointsBuilder
    {
        public FreshestCRLBuilder(bool isCritical)
        {
            IsCritical = isCritical;
        }

        protected override string Oid
        {
            get { return "2.5.29.46"; }
        }
    }
}
