using System.Text;
using Security.Tests.P006;
using Welvirex.CryptoHW;
using Welvirex.Pki.Encryption;
using Welvirex.Pki.Encryption.Interfaces;
using Xunit;
using ZalneRio;

namespace Security.Tests.P007
{
    /// <summary>007's EncryptionManager over the encryptors EncryptionFactory builds: .NET (Store) and the stand-in token (Device).</summary>
    [Collection("Token")]
    public class EncryptionManagerTests
    {
        /// <summary>
        /// Non-ASCII text, so multi-byte UTF-8 sequences pass through encryption and come back byte
        /// for byte.
        /// </summary>
        private static readonly byte[] data = Encoding.UTF8.GetBytes("Şifrelenecek veri / data to be encrypted");

        [Theory]
        [InlineData(EncryptionAlgorithm.DES)]
        [InlineData(EncryptionAlgorithm.RC2)]
        [InlineData(EncryptionAlgorithm.Rijndael)]
        [InlineData(EncryptionAlgorithm.TripleDES)]
        public void StoreMode_Symmetric_WithKeyAndIvString(EncryptionAlgorithm algorithm)
        {
            string keyAndIv = SymmetricEncryptionString.GenerateKeyAndIV(algorithm);
            byte[][] parts = SymmetricEncryptionString.DeconstructEncryptionString(algorithm, keyAndIv);
            // Splitting the generated key-and-IV string and rebuilding it must give the identical
            // string, whatever the algorithm.
            Assert.Equal(keyAndIv, SymmetricEncryptionString.ConstructEncryptionString(algorithm, parts[0], parts[1]));

            var parameters = new EncryptionParams { EncryptionMode = EncryptionMode.Store, EncryptionAlgorithm = algorithm, SymmetricEncryptionString = keyAndIv };
            byte[] cipher = EncryptionManager.Encrypt(data, EncryptionFactory.CreateEncryptor(parameters));
            // Only the first data.Length bytes are compared, since padding can make the cipher
            // text longer than the plain text.
            Assert.NotEqual(data, cipher.Take(data.Length));
            // A second encryptor made from the same string decrypts it.
            Assert.Equal(data, EncryptionManager.Decrypt(cipher, EncryptionFactory.CreateEncryptor(parameters)));
        }

        [Fact]
        public void StoreMode_Rsa_WithPfx()
        {
            byte[] pfx = TestCertificates.NewPfx("Sifreleme", "pfx-sifre", out _, out _);
            var parameters = new EncryptionParams { EncryptionMode = EncryptionMode.Store, EncryptionAlgorithm = EncryptionAlgorithm.RSA, EncryptionCertificateData = pfx, PfxPassword = "pfx-sifre" };
            IEncryption rsa = EncryptionFactory.CreateEncryptor(parameters);
            byte[] cipher = EncryptionManager.Encrypt(data, rsa);
            // RSA output is one modulus-length block: 256 bytes means the PFX holds a 2048-bit
            // key.
            Assert.Equal(256, cipher.Length);
            // The same encryptor decrypts, as it holds the private key loaded from the PFX.
            Assert.Equal(data, EncryptionManager.Decrypt(cipher, rsa));
        }

        [Fact]
        public void DeviceMode_Rsa_And_TripleDes_OnTheToken()
        {
            using (var token = new LoggedInToken())
            {
                Device device = token.Device;
                // The key pair is generated on the token; the encryptor below is given only the
                // certificate for its public key.
                CertificateInfo cert = TestCertificates.Issue(new RsaKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048)), "Cihaz Sifreleme");
                IEncryption rsa = EncryptionFactory.CreateEncryptor(new EncryptionParams
                {
                    EncryptionMode = EncryptionMode.Device, EncryptionAlgorithm = EncryptionAlgorithm.RSA, Device = device, EncryptionCertificateData = cert.RawData,
                });
                Assert.Equal(data, EncryptionManager.Decrypt(EncryptionManager.Encrypt(data, rsa), rsa));

                // A fresh label on each run, so a key left on the token by an earlier run cannot
                // be picked up instead.
                string label = "3des-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                new TripleDesKeyGenerator(device).GenerateKey(new TripleDesKeyGenerationParameters(label));
                IEncryption des3 = EncryptionFactory.CreateEncryptor(new EncryptionParams
                {
                    EncryptionMode = EncryptionMode.Device, EncryptionAlgorithm = EncryptionAlgorithm.TripleDES, Device = device, LabelOfKey = label,
                });
                byte[] cipher = EncryptionManager.Encrypt(data, des3);
                // Triple-DES works in 8-byte blocks, so the cipher text is always a whole number
                // of blocks.
                Assert.Equal(0, cipher.Length % 8);
                Assert.Equal(data, EncryptionManager.Decrypt(cipher, des3));
            }
        }
    }
}
