using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class CrlDistributionPointsBuilder : DistributionPointsBuilder
    {
        /// <summary>
        /// Leaves IsCritical at its default of false.
        /// </summary>
        public CrlDistributionPointsBuilder()
        {
        }


        public CrlDistributionPointsBuilder(bool isCritical)
        {
            IsCritical = isCritical;
        }

        protected override string Oid
        {
            get { return "2.5.29.31"; }
        }

    }
}
