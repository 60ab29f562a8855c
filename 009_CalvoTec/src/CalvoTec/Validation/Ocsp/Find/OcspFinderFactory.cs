using ZalneRio;
using ZalneRio.Config;


namespace CalvoTec.Validation.Ocsp.Find
{
    /// <summary>
    /// Chooses where OCSP data comes from, based on signature type and whether the signature is
    /// XML.
    /// </summary>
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

        public IFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalOcspFinderFactory externalFinderFactory
                = new ExternalOcspFinderFactory();
            // The external factory gets this factory's configuration before it is used in any
            // branch.
            WelvirexConfig.CopyConfig(this, externalFinderFactory);

            switch (signatureInfo.SignatureType)
            {
                // For C and CT, XML signatures query the responder online; other signatures go to
                // the external finder.
                case SignatureType.C:
                case SignatureType.CT:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        return new XmlEshsOcspFinder(signatureInfo);
                    }
                    else
                    {
                        return externalFinderFactory.CreateFinder(signatureInfo);
                    }
                // BES, ESC and ESCT non-XML signatures look in the local OCSP store rather than
                // inside the signature.
                case SignatureType.BES:
                case SignatureType.ESC:
                case SignatureType.ESCT:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        return new XmlEshsOcspFinder(signatureInfo);
                    }
                    else
                    {
                        return new OcspStoreFinder(signatureInfo);
                    }
                case SignatureType.T:
                case SignatureType.ESHST:
                case SignatureType.ESHSTT:
                case SignatureType.ESHSPT:
                    if (signatureInfo is XmlSignatureInfo)
                    {
                        // Only the last time stamp of an XML signature fetches online; earlier
                        // ones must use OCSP values stored in the signature.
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
                        return new InternalOcspFinder(signatureInfo);
                    }
                // Any unlisted type follows the same routing as C and CT.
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
