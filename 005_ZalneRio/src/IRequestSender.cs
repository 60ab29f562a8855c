using ZalneRio.Config;

namespace ZalneRio
{
    /// <summary>
    /// Sends RequestBytes to a server and keeps the answer in ResponseBytes.
    /// </summary>
    public abstract class IRequestSender : IConfigurable
    {
        private WelvirexConfig config;

        public byte[] RequestBytes { get; set; }

        public byte[] ResponseBytes { get; set; }

        /// <summary>
        /// An unset config falls back to the shared default.
        /// </summary>
        public WelvirexConfig Config
        {
            get { return config ?? WelvirexConfig.DefaultConfig; }
            set { config = value; }
        }

        public abstract bool SendRequest();
    }
}
