using BelmeTo.CMS;

namespace BelmeTo.X509
{
    /*
     *  DistributionPoint ::= SEQUENCE {
     *       distributionPoint       [0]     DistributionPointName OPTIONAL,
     *       reasons                 [1]     ReasonFlags OPTIONAL,
     *       cRLIssuer               [2]     GeneralName OPTIONAL }
     *  
     */


    /// <summary>
    /// Defines a CRL distribution point.
    /// </summary>
    public class DistributionPoint : AsnSequence
    {
        /// <summary>
        /// The single optional name is wrapped in a list so it can be left out; the getter creates
        /// it when first read.
        /// </summary>
        private AsnSequenceOf<DistributionPointName> distributionPoint = new AsnSequenceOf<DistributionPointName>();
        private ReasonFlags reasons = new ReasonFlags();
        private GeneralNames cRLIssuer = new GeneralNames();


        /// <summary>
        /// Specifies the distribution point name.
        /// </summary>
        public DistributionPointName DistributionPoint_
        {
            get
            {
                // Reading the property adds a name, which can make an absent field appear in the
                // encoding.
                if (distributionPoint.Count == 0)
                {
                    distributionPoint.Add(new DistributionPointName());
                }
                // only one can be defined
                return distributionPoint[0];
            }
        }


        /// <summary>
        /// Reasons
        /// </summary>
        public ReasonFlags Reasons
        {
            get
            {
                return reasons;
            }
        }


        /// <summary>
        /// cRL Issuer
        /// </summary>
        public GeneralNames CRLIssuer
        {
            get
            {
                return cRLIssuer;
            }
        }

        public DistributionPoint()
        {
            // remember, these are optional
            distributionPoint.SetAsOptional();
            reasons.SetAsOptional();
            cRLIssuer.SetAsOptional();
            // The tags [0], [1] and [2] keep the three optional fields apart on the wire, so each
            // must stay unique.
            distributionPoint.SetImplicitTagged(AsnClass.Context_Specific, 0);

            reasons.SetImplicitTagged(AsnClass.Context_Specific, 1);
            cRLIssuer.SetImplicitTagged(AsnClass.Context_Specific, 2);

            // Members are added in tag order, matching the definition above.
            members.Add(distributionPoint);
            members.Add(reasons);
            members.Add(cRLIssuer);

        }
    }
}
