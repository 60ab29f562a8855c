/*
 * Supplies a TripleDES provider to the shared symmetric base, which applies any key and IV held in
 * the parameters.
 */
using Welvirex.Pki.Encryption.Interfaces;
using System.Security.Cryptography;

namespace Welvirex.Pki.Encryption.DotNet
{
    public class DotNetTripleDESEncryption : DotNetSymmetricEncryptionBase
    {
        public DotNetTripleDESEncryption(EncryptionParams parameters)
            : base(new TripleDESCryptoServiceProvider(), parameters)
        {
        }
    }
}
