/*
 * Builds a chain of external CRL finders from the configured CRL check options. Each option
 * becomes a finder linked as the successor of the previous one, in list order, and the head of the
 * chain is returned. Store, ESHS and web service options get new finders. The custom option clones
 * the configured custom finder and binds it to the signature info.
 */
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Crl.Find
{
    internal class ExternalCrlFinderFactory : IConfigurable
    {
        private WelvirexConfig config;

        public WelvirexConfig Config
        {
            get
            {
                if (config == null)
                    return WelvirexConfig.DefaultConfig;
                return config;
            }
            set { config = value; }
        }

        internal ExternalCrlFinder CreateFinder(SignatureInfo signatureInfo)
        {
            ExternalCrlFinder first = null;
            ExternalCrlFinder last = null;

            // With null or empty options, a single ESHS finder is used.
            if (Config.CrlCheckOptions == null || Config.CrlCheckOptions.Count == 0)
                return new EshsCrlFinder(signatureInfo);

            first = createFinder(signatureInfo, Config.CrlCheckOptions[0]);
            last = first;

            for (int i = 1; i < Config.CrlCheckOptions.Count; i++)
            {
                // last moves to the new tail through Successor, so the next option is appended
                // after it. For example, options [Store, ESHS] yield Store followed by ESHS, and
                // Store is returned.
                last.SetSuccessor(createFinder(signatureInfo, Config.CrlCheckOptions[i]));
                last = last.Successor as ExternalCrlFinder;
            }

            return first;
        }

        private ExternalCrlFinder createFinder(SignatureInfo signatureInfo, CrlCheckOption rco)
        {
            ExternalCrlFinder ecf = null;

            switch (rco)
            {
                case CrlCheckOption.Store:
                    ecf = new CrlStoreFinder(signatureInfo);
                    break;
                case CrlCheckOption.ESHS:
                    ecf = new EshsCrlFinder(signatureInfo);
                    break;
                case CrlCheckOption.WebService:
                    ecf = new ServiceCrlFinder(signatureInfo);
                    break;
                case CrlCheckOption.Custom:
                    // The custom finder is taken from this factory's config and must derive
                    // from CustomCrlFinderBase.
                    ecf = (Config.CustomCrlFinder as CustomCrlFinderBase).Clone();
                    // The clone is bound to the current signature, since the custom base is built
                    // without one.
                    ecf.SignatureInfo = signatureInfo;
                    break;
                default:
                    // Any unlisted option falls back to ESHS.
                    ecf = new EshsCrlFinder(signatureInfo);
                    break;
            }

            return ecf;
        }
    }
}
