/*
 * Supplies a Rijndael provider to the shared symmetric base, which applies the parameters' key and
 * IV.
 */
using System.Security.Cryptography;


namespace Welvirex.Pki.Encryption.DotNet
{
    public class DotNetRijndaelEncryption : DotNetSymmetricEncryptionBase
    {
        public DotNetRijndaelEncryption(EncryptionParams parameters)
            : base(new RijndaelManaged(), parameters)
        {
        }
    }
}
