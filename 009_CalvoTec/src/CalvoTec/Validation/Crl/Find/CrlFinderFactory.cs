/*
 * Chooses the CRL finder for a signature. Types ESX_L, ESX_L_T1, ESX_L_T2 and ESA get an
 * InternalCrlFinder that reads the CRL values inside the signature. The exception is an XML
 * time-stamp signature info marked as the last time stamp, which, like every other type, gets the
 * external finder chain. The external factory receives this factory's config each time it is
 * created.
 */
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Crl.Find
{
    internal class CrlFinderFactory : IFinderFactory, IConfigurable
    {
        private WelvirexConfig config;

        public WelvirexConfig Config
        {
            // Returns the shared default config while none has been assigned; assigning null
            // restores that fallback.
            get {
                if (config == null)
                    return WelvirexConfig.DefaultConfig;
                return config;
            }
            set { config = value; }
        }

        public IFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalCrlFinderFactory externalFactory = new ExternalCrlFinderFactory();
            WelvirexConfig.CopyConfig(this, externalFactory);

            switch (signatureInfo.SignatureType)
            {
                case SignatureType.BES:
                case SignatureType.EST:
                case SignatureType.ESC:
                case SignatureType.ESX_T1:
                case SignatureType.ESX_T2:
                    return externalFactory.CreateFinder(signatureInfo);

                case SignatureType.ESX_L:
                case SignatureType.ESX_L_T1:
                case SignatureType.ESX_L_T2:
                case SignatureType.ESA:
                    XmlTimeStampSignatureInfo tmpInfo = signatureInfo as XmlTimeStampSignatureInfo;
                    // For a last time stamp the external chain is used, even though the type would
                    // otherwise select the internal finder.
                    if (tmpInfo != null && tmpInfo.IsLastTS)
                        return externalFactory.CreateFinder(signatureInfo);
                    else
                        return new InternalCrlFinder(signatureInfo);

                default:
                    return externalFactory.CreateFinder(signatureInfo);
            }
        }
    }
}
