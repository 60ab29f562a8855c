/*
 * Generates a symmetric key from KeyGenerationParameters and returns it as a string.
 */
using ZalneRio.Providers.SymmetricEncryption;

namespace ZalneRio
{
    public interface ISymmetricKeyGenerator
    {
        string GenerateKey(KeyGenerationParameters keyGenParams);
    }
}
