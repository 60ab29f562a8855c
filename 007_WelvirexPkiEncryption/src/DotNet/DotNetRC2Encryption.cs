/*
 * Supplies an RC2 provider to the shared symmetric base, which applies the parameters' key and IV.
 */
using System.Security.Cryptography;

namespace Welvirex.Pki.Encryption.DotNet
{
    public class DotNetRC2Encryption : DotNetSymmetricEncryptionBase
    {
        public DotNetRC2Encryption(EncryptionParams parameters)
            : base(new RC2CryptoServiceProvider(), parameters)
        {
        }
    }
}
