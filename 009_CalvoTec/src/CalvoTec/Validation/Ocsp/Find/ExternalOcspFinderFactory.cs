/*
 * Builds the OCSP finders for a signature from the configured OcspCheckOptions. It returns either
 * one finder or a first finder with one successor to fall back on.
 */
using ZalneRio;

using ZalneRio.Config;

namespace CalvoTec.Validation.Ocsp.Find
{
    internal class ExternalOcspFinderFactory : IConfigurable
    {
        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            // Without an explicit configuration the shared default is used, so assigning null
            // restores it.
            get { return (config == null) ? WelvirexConfig.DefaultConfig : config; }
            set { config = value; }
        }

        internal IFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalOcspFinder ocspFinder = null;
            switch (Config.OcspCheckOptions)
            {
                case OcspCheckOption.LocalStoreOnly:
                    ocspFinder = new OcspStoreFinder(signatureInfo);
                    break;
                case OcspCheckOption.EshsOnly:
                    ocspFinder = new EshsOcspFinder(signatureInfo);
                    break;
                case OcspCheckOption.LocalFirst:
                    ocspFinder = new OcspStoreFinder(signatureInfo);
                    ocspFinder.SetSuccessor(new EshsOcspFinder(signatureInfo));
                    break;
                case OcspCheckOption.EshsFirst:
                    ocspFinder = new EshsOcspFinder(signatureInfo);
                    ocspFinder.SetSuccessor(new OcspStoreFinder(signatureInfo));
                    break;
                // Any option not listed behaves like EshsFirst: the HTTP finder first, with the
                // store finder as its successor.
                default:
                    ocspFinder = new EshsOcspFinder(signatureInfo);
                    ocspFinder.SetSuccessor(new OcspStoreFinder(signatureInfo));
                    break;
            }
            // Only the head of the chain is returned; the successor is reached through the finder
            // itself.
            return ocspFinder;

        }

    }
}
