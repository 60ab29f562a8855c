/*
 * Holds the device that PKCS subclasses use for their sessions and key lookups; each subclass
 * supplies its own Encrypt and Decrypt.
 */
using Welvirex.Pki.Encryption.Interfaces;
using Welvirex.CryptoHW;

namespace Welvirex.Pki.Encryption.Pkcs
{
    public abstract class PkcsEncryptionBase : IEncryption
    {
        protected Device device;

        public abstract byte[] Encrypt(byte[] dataToBeEncrypted);

        public abstract byte[] Decrypt(byte[] dataToBeDecrypted);

        public PkcsEncryptionBase(Device device)
        {
            this.device = device;
        }

    }
}
