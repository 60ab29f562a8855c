/*
 * Common contract for every encryptor EncryptionFactory returns: one whole buffer in, one buffer
 * out.
 */
namespace Welvirex.Pki.Encryption.Interfaces
{
    public interface IEncryption
    {
        byte[] Encrypt(byte[] dataToBeEncrypted);

        byte[] Decrypt(byte[] dataToBeDecrypted);
    }
}
