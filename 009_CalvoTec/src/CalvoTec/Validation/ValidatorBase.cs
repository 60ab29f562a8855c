/*
 * Base for validators that keeps an optional configuration and the signature info given to its
 * constructor.
 */
using ZalneRio.Config;
namespace CalvoTec.Validation
{
    public abstract class ValidatorBase : IConfigurable
    {
        protected WelvirexConfig config;
        protected ZalneRio.SignatureInfo signatureInfo;

        public virtual WelvirexConfig Config
        {
            get
            {
                // A null field, the state until Config is set, makes the getter return
                // WelvirexConfig.DefaultConfig. Setting Config to null brings that fallback back.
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
                config = value;
            }
        }

        internal ZalneRio.SignatureInfo SignatureInfo
        {
            get { return signatureInfo; }
            set { signatureInfo = value; }
        }

        protected ValidatorBase(ZalneRio.SignatureInfo signatureInfo)
        {
            this.signatureInfo = signatureInfo;
        }
    }
}
