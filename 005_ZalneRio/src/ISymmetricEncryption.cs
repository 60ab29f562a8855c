/*
 * Contract for encrypting and decrypting byte arrays with a key chosen by its label.
 */
using ZalneRio.Providers.SymmetricEncryption;
using System.Security;

namespace ZalneRio
{
    public interface ISymmetricEncryption
    {
        byte[] Encrypt(string labelOfKey, byte[] dataToBeEncrypted);
        byte[] Decrypt(string labelOfKey, byte[] dataToBeDecrypted);
    }
}
