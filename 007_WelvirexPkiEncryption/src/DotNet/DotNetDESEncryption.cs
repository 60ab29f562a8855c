/*
 * Supplies a DES provider to the shared symmetric base, which applies the parameters' key and IV.
 */
using System.Security.Cryptography;

namespace Welvirex.Pki.Encryption.DotNet
{
    public class DotNetDESEncryption : DotNetSymmetricEncryptionBase
    {
        public DotNetDESEncryption(EncryptionParams parameters)
            : base(new DESCryptoServiceProvider(), parameters)
        {
        }
    }
}
