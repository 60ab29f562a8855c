using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using CalvoTec.XmlSigning.Api;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Security.Tests.Helpers;
using StandIn;
using Welvirex.CryptoHW;
using Xunit;
using ZalneRio;

namespace Security.Tests.P012
{
    /// <summary>
    /// Keys and certificates for the XML signers: a key made on the stand-in token with a
    /// certificate from the stand-in CA, and the stand-in signer in .NET's CurrentUser/My store
    /// (HOME points at a temporary folder before the store is first touched).
    /// </summary>
    internal static class XmlTestSupport
    {
        public const string Sha1 = "http://www.w3.org/2000/09/xmldsig#sha1";
        public const string Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        private static readonly object sync = new object();
        private static X509Certificate2 storeCertificate;

        public static StandInServerFixture Fixture { get { return StandInServerFixture.Shared; } }

        /// <summary>A document whose root declares a prefixed namespace, as e-invoices do.</summary>
        public static XmlDocument NewDocument()
        {
            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml("<a:Invoice xmlns:a=\"urn:test:invoice\" xmlns:b=\"urn:test:party\"><a:Body Id=\"body\"><b:Party>Ayşe Öztürk</b:Party><a:Amount>12.50</a:Amount></a:Body></a:Invoice>");
            return doc;
        }

        /// <summary>Makes an RSA key on the token, has the stand-in CA certify it and stores the certificate beside it.</summary>
        public static CertificateInfo TokenCertificate(Device device, string commonName)
        {
            BelmeTo.X509.SubjectPublicKeyInfo spki = new RsaKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048));
            AsymmetricKeyParameter publicKey = PublicKeyFactory.CreateKey(spki.Encode());
            // The CA needs only the public half; the private half of the pair is never used.
            var pair = new AsymmetricCipherKeyPair(publicKey, Fixture.Signer.PrivateKey);
            StandInCredential cred = Fixture.Pki.Issue("token-" + Guid.NewGuid().ToString("N"),
                "CN=" + commonName + ",SERIALNUMBER=30000000001,O=StandIn,C=TR", StandInPki.Kind.EndEntity, Fixture.Ca, null, pair);
            var cert = new CertificateInfo(cred.Certificate.GetEncoded());
            Assert.NotEqual(ResultCode.Error, new TokenObjectManager(device).AddCertificate(cert).Code);
            return cert;
        }

        /// <summary>The stand-in signer with its key, added once to CurrentUser/My.</summary>
        public static X509Certificate2 StoreCertificate()
        {
            lock (sync)
            {
                if (storeCertificate == null)
                {
                    string home = Path.Combine(Path.GetTempPath(), "security-xmlstore-" + Environment.ProcessId);
                    Directory.CreateDirectory(home);
                    Environment.SetEnvironmentVariable("HOME", home);
                    AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                    {
                        try { Directory.Delete(home, true); } catch (Exception) { }
                    };

                    StandInCredential signer = Fixture.Signer;
                    Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
                    p12.SetKeyEntry("signer", new AsymmetricKeyEntry(signer.PrivateKey), new[] { new X509CertificateEntry(signer.Certificate) });
                    byte[] pfx;
                    using (var stream = new MemoryStream())
                    {
                        p12.Save(stream, "standin".ToCharArray(), new SecureRandom());
                        pfx = stream.ToArray();
                    }
                    X509Certificate2 cert = X509CertificateLoader.LoadPkcs12(pfx, "standin", X509KeyStorageFlags.Exportable);
                    using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                    {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(cert);
                    }
                    storeCertificate = cert;
                }
                return storeCertificate;
            }
        }

        /// <summary>Signs the way a mobile operator does: raw PKCS#1 v1.5 with the store signer's key.</summary>
        public static byte[] MobileSignHash(byte[] hash, HashAlgorithmName algorithm)
        {
            using (RSA rsa = StoreCertificate().GetRSAPrivateKey())
            {
                return rsa.SignHash(hash, algorithm, RSASignaturePadding.Pkcs1);
            }
        }

        public static byte[] MobileSignData(byte[] data, HashAlgorithmName algorithm)
        {
            using (RSA rsa = StoreCertificate().GetRSAPrivateKey())
            {
                return rsa.SignData(data, algorithm, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>An enveloped XAdES-BES over NewDocument() in the two steps of XmlMobileSignerEnveloped, signed with the store signer's key.</summary>
        public static XmlDocument MobileTwoStepEnveloped()
        {
            X509Certificate2 cert = StoreCertificate();
            var xsp = new XmlSigningParams { SigningMode = SigningMode.Mobile, SigningCertificate = new CertificateInfo(cert.RawData), DigestMethod = Sha256, AddSignedProperties = true };
            XmlDocument doc = NewDocument();
            var signer = new XmlMobileSignerEnveloped();
            signer.SetDocument(doc);
            signer.SignatureHolderElement = doc.DocumentElement;
            signer.AddTbsNode("", "", "", "", new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
            byte[] value = MobileSignData(signer.calculateHash(xsp), HashAlgorithmName.SHA256);
            XmlDocument signed = signer.GetUnsignedSignatureElement();
            Assert.True(XmlArchiveManager.buildXmlSignature(signed, signer.GetSignatureId(), value, xsp.SigningCertificate));
            return signed;
        }
    }
}
