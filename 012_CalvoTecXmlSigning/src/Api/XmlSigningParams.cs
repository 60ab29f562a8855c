/*
 * Carries the options the signers read: the signing mode, the certificate and where it is found,
 * the digest algorithm, an optional claimed role, and formatting flags. XmlSigner.Create picks the
 * signer from SigningMode. The XAdES helpers take certificate data from SigningCertificate when it
 * is set, and otherwise from the separate hash, issuer and serial fields.
 */
using Welvirex.CryptoHW;
using System.Security.Cryptography.X509Certificates;
using ZalneRio;

namespace CalvoTec.XmlSigning.Api
{
    public class XmlSigningParams
    {
        public SigningMode SigningMode { get; set; }

		/// <summary>
		/// Use when SigningMode.Store
		/// </summary>
		public byte[] SigningCertificateSha1Hash { get; set; }

        /// <summary>
        /// Use when SigningMode.Device
        /// </summary>
        public string SigningCertificateIssuerDN { get; set; }
        /// <summary>
        /// Decimal serial, written as X509SerialNumber when SigningCertificate is null.
        /// </summary>
        public string SigningCertificateSerialNumber { get; set; }

        /// <summary>
        /// Use when SigningMode.Store
        /// </summary>
        public StoreName StoreName { get; set; }
        public StoreLocation StoreLocation { get; set; }

        /// <summary>
        /// Use when SigningMode.Device
        /// </summary>
        public Device Device { get; set; }

        /// <summary>
        /// Use when SigningMode.Device, Store and Mobile
        /// </summary>
        public CertificateInfo SigningCertificate { get; set; }
		
        /// <summary>
        /// http://www.w3.org/2000/09/xmldsig#sha1
        /// </summary>
        public string DigestMethod { get; set; }
        public bool AddSignedProperties { get; set; }
        public string ClaimedRole { get; set; }
        /// <summary>
        /// When true, XmlStoreSigner's KeyInfo holds only a security token reference to the
        /// certificate, with no RSA key value or X509 data.
        /// </summary>
        public bool AddOnlyOasisTokenReference { get; set; }
        public bool AddIdForRoot { get; set; }
        public bool AddSubjectName { get; set; }
        /// <summary>
        /// Makes the signer write the ds and xades prefixes.
        /// </summary>
        public bool AddPrefix { get; set; }
        public bool AddOasisTimeStamp { get; set; }
        public bool AddOasisBinarySecurityToken { get; set; }
        public string BinarySecurityTokenIdValue { get; set; }
        
        public XmlSigningParams()
        {
            // SHA-1 by default. The same URI also goes to CryptoConfig.CreateFromName for the
            // certificate digest.
            this.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
            this.AddIdForRoot = true;
            this.AddSubjectName = false;
        }
    }
}
