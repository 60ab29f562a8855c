/*
 * Contract for producing signatures: a digest is supplied via SetDigest, Sign turns to-be-signed
 * bytes into signature bytes, and SigningCertificate holds the signer.
 */
using BelmeTo.CMS;

namespace ZalneRio
{
    /// <summary>
    /// İmzalanmış dataları üreten interface
    /// </summary>
    public interface ISignatureProvider
    {
        SignatureAlgorithmIdentifier Algorithm { get; }
        void SetDigest(IDigest IDigest);
        IDigest Digest { get; }
        byte[] Sign(byte[] dataToBeSigned);
        CertificateInfo SigningCertificate { get; set; }
    }
}
