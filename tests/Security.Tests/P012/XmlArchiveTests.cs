using System.Security.Cryptography.Xml;
using System.Xml;
using CalvoTec.TimeStamping;
using CalvoTec.XmlSigning.Api;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Security.Tests.Helpers;
using StandIn;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P012
{
    /// <summary>
    /// Job 4: XAdES upgrades with XmlArchiveManager on a stand-in server (TSA, OCSP responder, CRL
    /// points) of its own. Its certificates come straight from the stand-in root, which answers
    /// OCSP through a delegated responder: the XML collector takes an OCSP signer only with the
    /// OCSP-signing key purpose, while the shared server lets the root answer for its sub-CA itself.
    /// </summary>
    public class XmlArchiveTests
    {
        private static readonly Lazy<StandInServer> server = new Lazy<StandInServer>(StartServer);

        private static StandInServer StartServer()
        {
            int port = StandInServer.FreePort();
            var pki = new StandInPki { BaseUrl = "http://127.0.0.1:" + port, TsaUser = "tsuser", TsaPassword = "tspass" };
            // The shared stand-in root, which the other tests' settings trust too: the root store
            // is one per process and takes the settings of whichever validation runs.
            StandInCredential root = StandInServerFixture.Shared.Root;
            pki.Authorities.Add(root);
            pki.Tsa = pki.Issue("xmltsa", "CN=Xml Test TSA,O=StandIn,C=TR", StandInPki.Kind.Tsa, root);
            pki.OcspResponder = pki.Issue("xmlocsp", "CN=Xml Test OCSP,O=StandIn,C=TR", StandInPki.Kind.Ocsp, root);
            pki.EndEntities.Add(pki.Issue("xmlsigner", "CN=Xml Test Signer,SERIALNUMBER=40000000001,O=StandIn,C=TR", StandInPki.Kind.EndEntity, root, "xml@example.com"));
            // The root store is one per process and fills itself from the default settings.
            WelvirexConfig d = WelvirexConfig.DefaultConfig;
            lock (d)
            {
                d.UseBinaryRawRootCerts = true;
                d.RootReload = 0;
                var roots = new List<byte[]>(d.BinaryRawRootCerts ?? new List<byte[]>());
                foreach (byte[] der in StandInServerFixture.Shared.TrustedDer())
                    if (!roots.Exists(r => r.AsSpan().SequenceEqual(der)))
                        roots.Add(der);
                d.BinaryRawRootCerts = roots;
                if (d.VerificationProvider == null)
                    d.SetVerificationProvider(new ZalveRia.VerificationProvider());
            }
            return new StandInServer(pki, port).Start();
        }

        [Fact]
        public void Upgrades_T_XL_XLType1_Archive_ValidateAfterEach()
        {
            StandInPki pki = server.Value.Pki;
            WelvirexConfig cfg = Config();
            var tsa = new TsHandler(new TimeStampRequestSender { Url = server.Value.TsaUrl, UserName = pki.TsaUser, Password = pki.TsaPassword, RequireAuthorization = true });
            tsa.Digestor = new DotNetSha256Digestor();

            XmlDocument doc = SignedXades();
            XmlArchiveManager signature = XmlArchiveManager.GetSignatures(doc)[0];
            AssertValid(signature, cfg, "BES");

            signature.AddSignatureTimeStamp(tsa);
            signature = Reread(signature, SignatureType.EST);
            AssertValid(signature, cfg, "T");

            // A second later the collector takes the OCSP answer (one of the same second as the
            // signing time counts as too early), so the references written are OCSPRefs.
            Thread.Sleep(1100);
            signature.XadeXLong(tsa);
            signature = Reread(signature, SignatureType.ESX_L);
            AssertValid(signature, cfg, "X-L");
            Assert.Equal("Only Xades ya da Xades-T accepted", Assert.Throws<Exception>(() => signature.XadeXLongT1(tsa)).Message);

            signature.AddArchiveTimeStamp(tsa);
            signature = Reread(signature, SignatureType.ESA);
            AssertValid(signature, cfg, "A");

            XmlArchiveManager type1 = XmlArchiveManager.GetSignatures(SignedXades())[0];
            type1.XadeXLongT1(tsa);
            type1 = Reread(type1, SignatureType.ESX_L_T1);
            AssertValid(type1, cfg, "X-L type 1");
        }

        /// <summary>Product defaults, with folders in a temporary directory and the stand-in roots trusted.</summary>
        private static WelvirexConfig Config()
        {
            string dir = Directory.CreateTempSubdirectory("p012-").FullName;
            var cfg = new WelvirexConfig();
            cfg.MakeDefaultSettings();
            cfg.RootBase = Directory.CreateDirectory(Path.Combine(dir, "RootBase")).FullName;
            cfg.CrlBase = Directory.CreateDirectory(Path.Combine(dir, "CrlBase")).FullName;
            cfg.OcspBase = Directory.CreateDirectory(Path.Combine(dir, "OcspBase")).FullName;
            cfg.RevocationPoint = Directory.CreateDirectory(Path.Combine(dir, "RevocationPoint")).FullName;
            cfg.UseBinaryRawRootCerts = true;
            // All the stand-in's CA certificates, as in the other tests' settings: the root store
            // serves every test with the settings of the validation that ran last.
            cfg.BinaryRawRootCerts = new List<byte[]>(StandInServerFixture.Shared.TrustedDer());
            cfg.RootReload = 0;
            cfg.SetVerificationProvider(new ZalveRia.VerificationProvider());
            // The test certificates carry no Turkish qualified-certificate statements.
            cfg.TKQualificationCheck = false;
            return cfg;
        }

        /// <summary>An enveloped XAdES-BES made in two steps with the test signer's key.</summary>
        private static XmlDocument SignedXades()
        {
            StandInCredential signerCred = server.Value.Pki.EndEntities[0];
            var certInfo = new CertificateInfo(signerCred.Certificate.GetEncoded());
            var xsp = new XmlSigningParams { SigningMode = SigningMode.Mobile, SigningCertificate = certInfo, DigestMethod = XmlTestSupport.Sha256, AddSignedProperties = true };
            XmlDocument doc = XmlTestSupport.NewDocument();
            var signer = new XmlMobileSignerEnveloped();
            signer.SetDocument(doc);
            signer.SignatureHolderElement = doc.DocumentElement;
            signer.AddTbsNode("", "", "", "", new XmlDsigEnvelopedSignatureTransform());
            byte[] signedInfo = signer.calculateHash(xsp);
            ISigner rsa = SignerUtilities.GetSigner("SHA256withRSA");
            rsa.Init(true, signerCred.PrivateKey);
            rsa.BlockUpdate(signedInfo, 0, signedInfo.Length);
            byte[] value = rsa.GenerateSignature();
            XmlDocument signedDoc = signer.GetUnsignedSignatureElement();
            Assert.True(XmlArchiveManager.buildXmlSignature(signedDoc, signer.GetSignatureId(), value, certInfo));
            return signedDoc;
        }

        private static XmlArchiveManager Reread(XmlArchiveManager signature, SignatureType expected)
        {
            XmlDocument doc = XmlSigningTests.Reread(signature.SignatureElement.OwnerDocument);
            XmlArchiveManager reread = XmlArchiveManager.GetSignatures(doc)[0];
            Assert.Equal(expected, new XmlSignatureInfo(reread.SigCertInfo, reread.SignatureElement).SignatureType);
            return reread;
        }

        private static void AssertValid(XmlArchiveManager signature, WelvirexConfig cfg, string what)
        {
            Result result = signature.Validate(new ZalveRia.VerificationProvider(), cfg);
            Assert.True(result.Code == ResultCode.OK, what + ": " + Describe(result));
        }

        private static string Describe(Result result)
        {
            string text = result.Message + " [" + result.Code + "]";
            if (result.InnerResults != null)
                foreach (Result inner in result.InnerResults)
                    text += "\n  " + Describe(inner).Replace("\n", "\n  ");
            return text;
        }
    }
}
