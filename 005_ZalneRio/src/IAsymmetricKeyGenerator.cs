using BelmeTo.X509;

namespace ZalneRio
{
    /// <summary>
    /// Asymmetric Key üretmek içicn
    /// </summary>
    public interface IAsymmetricKeyGenerator
    {
        /// <summary>
        /// Verilen keygeneration params göre
        /// SubjectPublicKeyInfo asn.1 return ediyor
        /// </summary>
        /// <param name="keyGenParams"></param>
        /// <returns></returns>
        SubjectPublicKeyInfo Generate(KeyGenerationParameters keyGenParams);
    }
}
