using BelmeTo.CMS;
using BelmeTo.X509;
using AlgorithmIdentifier = BelmeTo.AlgorithmIdentifier;

namespace ZalneRio
{
    /// <summary>
    /// Doğrulama provayıderları tutmak için
    /// </summary>
    public interface IVerificationProvider
    {
        /// <summary>
        /// CMS Kapsamında bir daha kullanılmamak üzere gerekli datalar verildiğinde 
        /// burada verilen datalara göre implemantasyon imzayı verify eder.
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="signatureBytes"></param>
        /// <param name="signatureAlgoritm"></param>
        /// <param name="digestAlgorithm"></param>
        /// <param name="spki"></param>
        /// <returns></returns>
        Result Verify(byte[] pData, byte[] signatureBytes, SignatureAlgorithmIdentifier signatureAlgoritm,
            DigestAlgorithmIdentifier digestAlgorithm, SubjectPublicKeyInfo spki);
        /// <summary>
        /// Overload taking a general algorithm identifier with no separate digest identifier.
        /// </summary>
        Result Verify(byte[] pData, byte[] signatureBytes, AlgorithmIdentifier signatureAlgoritm,
            SubjectPublicKeyInfo spki);
        /// <summary>
        /// ECDSA Signature algorithm kullanılıyorsa 
        /// </summary>
        /// <param name="digestor"></param>
        void SetDigestFactory(IDigestFactory digestor);
        /// <summary>
        /// The factory given through SetDigestFactory.
        /// </summary>
        IDigestFactory DigestFactory { get; }
    }
}
