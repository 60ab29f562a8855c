/*
 * Describes one CRL distribution point as a single URI plus optional reason flags. The URI is
 * checked in the public constructor. ToAsn builds the DistributionPoint that
 * DistributionPointsBuilder collects.
 */
using System;
using System.Collections.Generic;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class CrlDistributionPoint
    {
        public String URI { get; private set; }


        public CrlDistributionPoint(string uri) : this()
        {
            if (!ValidityController.IsValidUri(uri))
                throw new Exception("gecersiz uri");

            URI = uri;
        }

        /// <summary>
        /// Creates the Reasons list. The public constructor chains here first.
        /// </summary>
        private CrlDistributionPoint()
        {
            Reasons = new List<CRLReasonFlags>();
        }

        public List<CRLReasonFlags> Reasons { get; private set; }

        internal DistributionPoint ToAsn()
        {
            DistributionPoint dp;
            AsnIA5String ia5 = new AsnIA5String();
            ia5.Value = URI;

            GeneralName gn = new GeneralName();
            gn.SetValueAndType(ia5, (int)GeneralNameType.uniformResourceIdentifier);

            GeneralNames gns = new GeneralNames();
            gns.Add(gn);

            dp = new DistributionPoint();
            // The URI becomes the only GeneralName in a fullName distribution point name.
            dp.DistributionPoint_.SetValueAndType(gns, (int)DistributionPointNameType.fullName);

            // With an empty Reasons list the reasons field is left unset.
            if (Reasons.Count > 0)
            {
                long r = 0;
                foreach (CRLReasonFlags c in Reasons)
                {
                    // The flags are OR-ed together, so repeated reasons change nothing. For
                    // example, flags of 0x40 and 0x02 give 0x42.
                    r |= (int)c;
                }

                dp.Reasons.ValueAsInteger = r;
            }

            return dp;
        }
    }
}
