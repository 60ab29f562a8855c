using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Crl.Find
{
    /// <summary>
    /// Chooses where lists are looked for by signature type.
    /// </summary>
    internal class CrlFinderFactory : IFinderFactory, IConfigurable
    {
        private WelvirexConfig config;

        public WelvirexConfig Config
        {
            get {
                if (config == null)
                    return WelvirexConfig.DefaultConfig;
                return config;
            }
            set { config = value; }
        }

        public IFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalCrlFinderFactory ecff = new ExternalCrlFinderFactory();
            // The external factory takes this factory's config so the chain is built from the same
            // options.
            WelvirexConfig.CopyConfig(this, ecff);

            switch (signatureInfo.SignatureType)
            {
                case SignatureType.CAdEST:
                case SignatureType.CAdET:
                case SignatureType.CAdES:
                case SignatureType.CAdEAdES:
                case SignatureType.CAdETBifali:
                    return ecff.CreateFinder(signatureInfo);

                case SignatureType.XMLLong:
                case SignatureType.XMLLongX:
                case SignatureType.XMLTimestamped:
                case SignatureType.XMLTimestampedX:
                    // XML types read lists embedded in the signature, except for the last
                    // timestamp, which looks them up externally.
                    XmlTimeStampSignatureInfo tmpInfo = signatureInfo as XmlTimeStampSignatureInfo;
                    if (tmpInfo != null && tmpInfo.IsLastTS)
                        return ecff.CreateFinder(signatureInfo);
                    else
                        return new InternalCrlFinder(signatureInfo);

                // Unlisted types also go to the external chain.
                default:
                    return ecff.CreateFinder(signatureInfo);
            }
        }
    }
}
