/*
 * Static pass-through that encrypts or decrypts a buffer with any IEncryption, such as one built
 * by EncryptionFactory.
 */
using Welvirex.Pki.Encryption.Interfaces;

namespace Welvirex.Pki.Encryption
{
    public static class EncryptionManager
    {
        public static byte[] Encrypt(byte[] plainData, IEncryption encryptor)
        {
            return encryptor.Encrypt(plainData);
        }

        public static byte[] Decrypt(byte[] encryptedData, IEncryption encryptor)
        {
            return encryptor.Decrypt(encryptedData);
        }
    }
}
