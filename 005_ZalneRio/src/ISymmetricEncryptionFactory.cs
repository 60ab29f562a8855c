/*
 * Returns an ISymmetricEncryption for the algorithm named by an OID string.
 */
using ZalneRio.Providers.SymmetricEncryption;

namespace ZalneRio
{
    public interface ISymmetricEncryptionFactory
    {
        ISymmetricEncryption GetInstance(string algorithmOid);
    }
}
