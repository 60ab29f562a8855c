// A software RSA signer over a stand-in PKI key (tests of 010 sign CAdES without a token).
using BelmeTo.CMS;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using AsymmetricKeyParameter = Org.BouncyCastle.Crypto.AsymmetricKeyParameter;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using StandIn;
using ZalneRio;

namespace Security.Tests.P010
{
    /// <summary>
    /// Signs in software with the credential's private key. The digest can be swapped through
    /// SetDigest, and Algorithm always follows the current digest.
    /// </summary>
    internal sealed class SoftSigner : ISignatureProvider
    {
        private readonly AsymmetricKeyParameter key;
        private IDigest digest = new DotNetSha256Digestor();

        public SoftSigner(StandInCredential credential)
        {
            key = credential.PrivateKey;
            SigningCertificate = new CertificateInfo(credential.Certificate.GetEncoded());
        }

        public CertificateInfo SigningCertificate { get; set; }

        public IDigest Digest { get { return digest; } }

        public void SetDigest(IDigest d) { digest = d; }

        public SignatureAlgorithmIdentifier Algorithm
        {
            get
            {
                var rsa = new SignatureAlgorithmIdentifier();
                rsa.Algorithm.Value = "1.2.840.113549.1.1.1";
                var combined = new SignatureAlgorithmIdentifier();
                // This is rebuilt on every read, so after SetDigest it names the new digest. Only
                // the combined identifier's OID is copied; no parameters are set.
                combined.Algorithm.Value = SignatureAlgorithmUtil.ToSignature(rsa, digest.Algorithm).Algorithm.Value;
                return combined;
            }
        }

        public byte[] Sign(byte[] dataToBeSigned)
        {
            // PKCS#1 v1.5 signing. The engine does not hash, so the digest is taken here and
            // wrapped in a DER DigestInfo (digest OID with NULL parameters) before padding.
            var info = new DigestInfo(new AlgorithmIdentifier(new DerObjectIdentifier(digest.Algorithm.Algorithm.Value), DerNull.Instance),
                digest.Digest(dataToBeSigned)).GetEncoded();
            var rsa = new Pkcs1Encoding(new RsaBlindedEngine());
            rsa.Init(true, key);
            return rsa.ProcessBlock(info, 0, info.Length);
        }
    }
}
