using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace Security.Tests
{
    /// <summary>A certificate with its key pair.</summary>
    public sealed class TestCert
    {
        public X509Certificate Certificate { get; init; }
        public AsymmetricCipherKeyPair Keys { get; init; }
        public AsymmetricKeyParameter PrivateKey => Keys.Private;
        /// <summary>
        /// GetEncoded is called on every read of this property.
        /// </summary>
        public byte[] Der => Certificate.GetEncoded();
    }
}
