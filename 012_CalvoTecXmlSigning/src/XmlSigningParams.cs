using ZalneRio;
using System.Security.Cryptography.X509Certificates;

namespace CalvoTec.XmlSigning
{

    using Welvirex.CryptoHW;

    /// <summary>
    /// abstract out parameters depending on different signing modes
    /// Enum ENUM (w/o non enum dependant params)!
    /// </summary>
    public class XmlSigningParams
    {
        /// <summary>
        /// Gets or sets the signingmode
        /// </summary>
        public SigningMode SigningMode { get; set; }

        /// <summary>
        /// Gets or sets the certificate thumbsprint
        /// </summary>
        public byte[] SigningCertificateSha1Hash
        {
            // This is the raw SHA-1 thumbprint bytes and is used only by store signing. The store
            // signer converts it to uppercase hex for the lookup.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the storename used to locate the signing certificate
        /// </summary>
        public StoreName StoreName
        {
            // The store name and location are used only when SigningMode is Store.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the storelocation used to locate the signing certificate
        /// </summary>
        public StoreLocation StoreLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device, holding the magic signing thingie ;)
        /// </summary>
        public Device Device { get; set; }

        /// <summary>
        /// Gets or sets the signing certificate.
        /// </summary>
        public CertificateInfo SigningCertificate { get; set; }       
    }
}
