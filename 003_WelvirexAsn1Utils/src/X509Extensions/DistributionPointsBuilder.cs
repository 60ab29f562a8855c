/*
 * Shared base for extensions encoded as a list of CRL distribution points. Subclasses supply only
 * the OID. Points are converted and encoded in list order.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public abstract class DistributionPointsBuilder : ExtensionBuilder
    {
        /// <summary>
        /// Runs before any subclass constructor body, so Points always exists in derived builders.
        /// </summary>
        public DistributionPointsBuilder()
        {
            Points = new List<CrlDistributionPoint>();
        }

        public List<CrlDistributionPoint> Points { get; private set; }

        protected override byte[] GetEncoded()
        {
            CRLDistributionPoints points = new CRLDistributionPoints();
            foreach (var p in Points)
            {
                points.Add(p.ToAsn());
            }

            return points.Encode();
        }
    }
}
