// Stand-in for the hosts' key material: one certificate with its private key (a CA, the TSA,
// the OCSP responder or an end entity of the test PKI the stand-in server signs with).
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace StandIn
{
    public class StandInCredential
    {
        public StandInCredential(string name, X509Certificate certificate, AsymmetricKeyParameter privateKey)
        {
            Name = name;
            Certificate = certificate;
            PrivateKey = privateKey;
        }

        /// <summary>Short name: the file name and, for a CA, the path of its CRL (/crl/NAME.crl) and certificate (/ca/NAME.cer).</summary>
        public string Name { get; set; }
        public X509Certificate Certificate { get; set; }
        public AsymmetricKeyParameter PrivateKey { get; set; }
    }
}
