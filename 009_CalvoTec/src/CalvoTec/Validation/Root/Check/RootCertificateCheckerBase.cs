/*
 * Common base for root certificate checks. It holds the signature being validated, a configuration
 * that falls back to the shared default when unset, and a settable CheckArg. Subclasses implement
 * Check on raw certificate bytes.
 */
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Root.Check
{
    internal abstract class RootCertificateCheckerBase : IChecker, IConfigurable
    {
        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            get { return (config == null) ? WelvirexConfig.DefaultConfig : config; }
            set { config = value; }
        }
        protected SignatureInfo signatureInfo;

        public abstract Result Check(byte[] data);
        protected RootCertificateCheckerBase(SignatureInfo signatureInfo)
        {
            this.signatureInfo = signatureInfo;
        }

        protected byte[] checkArg;
        public virtual byte[] CheckArg
        {
            get { return checkArg; }
            set { checkArg = value; }
        }

    }
}
