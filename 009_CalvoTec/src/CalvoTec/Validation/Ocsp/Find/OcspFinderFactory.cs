/*
 * Chooses where OCSP responses are looked for, based on the signature's type and whether it is
 * XML. Every XML signature outside the ESX_L/ESA group, and the last timestamp within it, queries
 * responders online. Other XML signatures read responses embedded in the signature. Depending on
 * type, non-XML signatures go to the external finder chain, the local OCSP store or the embedded
 * values. Config falls back to the shared default until set.
 */
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Logging;


namespace CalvoTec.Validation.Ocsp.Find
{
    class OcspFinderFactory
        : IFinderFactory, IConfigurable
    {
        private WelvirexConfig config;
        #region IConfigurable Members
        public WelvirexConfig Config
        {
            get
            {
                if (config == null)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                else
                {
                    return config;
                }
            }
            set
            {
                this.config = value;
            }
        }
        #endregion


        #region IFinderFactory Members

        /// <summary>
        /// A new finder is built on each call; nothing chosen here is cached.
        /// </summary>
        public IFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalOcspFinderFactory externalFinderFactory
                = new ExternalOcspFinderFactory();
            // The external factory gets this factory's settings before any branch, so a finder it
            // builds uses the same configuration.
            WelvirexConfig.CopyConfig(this, externalFinderFactory);

            switch (signatureInfo.SignatureType)
            {
                // For BES and EST, XML signatures query the responder online; other signatures go to
                // the external finder.
                case SignatureType.BES:
                case SignatureType.EST:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        return new XmlEshsOcspFinder(signatureInfo);
                    }
                    else
                    {
                        return externalFinderFactory.CreateFinder(signatureInfo);
                    }
                // ESC, ESX_T1 and ESX_T2 non-XML signatures look in the local OCSP store rather than
                // inside the signature.
                case SignatureType.ESC:
                case SignatureType.ESX_T1:
                case SignatureType.ESX_T2:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        return new XmlEshsOcspFinder(signatureInfo);
                    }
                    else
                    {
                        return new OcspStoreFinder(signatureInfo);
                    }
                // In this group, both XML and non-XML signatures use an internal finder, except an
                // XML timestamp that is the last one.
                case SignatureType.ESX_L:
                case SignatureType.ESX_L_T1:
                case SignatureType.ESX_L_T2:
                case SignatureType.ESA:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        // Only a timestamp whose IsLastTS is set goes online. Earlier timestamps
                        // and plain XML signatures read the OCSP values stored in the signature.
                        if (signatureInfo is XmlTimeStampSignatureInfo
                                && (signatureInfo as XmlTimeStampSignatureInfo).IsLastTS)
                        {
                            return new XmlEshsOcspFinder(signatureInfo);
                        }
                        else
                        {
                            return new XmlInternalOcspFinder(signatureInfo);
                        }
                    }
                    else
                    {
                        // Non-XML signatures of this group use the internal finder whether or not
                        // they are timestamps.
                        return new InternalOcspFinder(signatureInfo);
                    }
                // Any unlisted type follows the same routing as BES and EST.
                default:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        return new XmlEshsOcspFinder(signatureInfo);
                    }
                    else
                    {
                        return externalFinderFactory.CreateFinder(signatureInfo);
                    }
            }
        }

        #endregion
    }
}
