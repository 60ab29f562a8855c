/*
 * Offers a lazily created shared instance that hands data to an obsolete ICryptoProvider, which
 * does the actual encryption or decryption. The class adds no logic of its own.
 */
namespace Welvirex.Pki.Encryption
{
    public class Encryption
    {
        static Encryption manager;
        public static Encryption EncryptionManager 
        {
            get 
            {
                if (manager == null)
                {
                    manager = new Encryption();
                }
                return manager;
            }
        }
        public byte[] Encrypt(byte[] plainData, ICryptoProvider cryptoProvider)
        {
            return cryptoProvider.Encrypt(plainData);
        }
        public byte[] Decrypt(byte[] encryptedData, ICryptoProvider cryptoProvider)
        {
            return cryptoProvider.Decrypt(encryptedData);
        }
    }
}
