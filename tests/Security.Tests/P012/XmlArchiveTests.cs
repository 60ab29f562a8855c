using System.Xml;
using CalvoTec.TimeStamping;
using CalvoTec.XmlSigning.Api;
using Security.Tests.Helpers;
using Security.Tests.P006;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P012
{
    /// <summary>XAdES upgrades with XmlArchiveManager on the shared stand-in server (TSA, OCSP responders, CRL points).</summary>
    [Collection("Token")]
    public class XmlArchiveTests
    {
        [Fact]
        public void Upgrades_T_XL_XLType1_Archive_ValidateAfterEach()
        {
            TsHandler tsa = Tsa();
            UpgradeAndValidate(XmlArchiveManager.GetSignatures(XmlTestSupport.MobileTwoStepEnveloped())[0], tsa);

            XmlArchiveManager type1 = XmlArchiveManager.GetSignatures(XmlTestSupport.MobileTwoStepEnveloped())[0];
            type1.XadeXLongT1(tsa);
            type1 = Reread(type1, SignatureType.ESX_L_T1);
            AssertValid(type1, Config(), "X-L type 1");
        }

        /// <summary>X-L type 2: the RefsOnlyTimeStamp covers the certificate and the revocation references.</summary>
        [Fact]
        public void Upgrades_XLType2_ValidateAndTimeStampsMatch()
        {
            XmlArchiveManager signature = XmlArchiveManager.GetSignatures(XmlTestSupport.MobileTwoStepEnveloped())[0];
            AssertValid(signature, Config(), "BES");
            signature.XadeXLongT2(Tsa());
            signature = Reread(signature, SignatureType.ESX_L_T2);
            AssertValid(signature, Config(), "X-L type 2");
            AssertTimeStampsMatch(signature, "X-L type 2");
        }

        /// <summary>A token signature, not yet saved, under a root that declares a default namespace.</summary>
        [Fact]
        public void Upgrades_DefaultNamespaceRoot_ValidateAfterEach()
        {
            using (var token = new LoggedInToken())
            {
                var xsp = new XmlSigningParams { SigningMode = SigningMode.Device, Device = token.Device, DigestMethod = XmlTestSupport.Sha256, AddSignedProperties = true,
                    SigningCertificate = XmlTestSupport.TokenCertificate(token.Device, "Xml Default Namespace") };
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml("<Fatura xmlns=\"urn:ornek:fatura\" xmlns:p=\"urn:ornek:p\"><Baslik Id=\"baslik\"><p:No>1</p:No></Baslik></Fatura>");
                var signer = new XmlDeviceSignerEnveloped();
                signer.SetDocument(doc);
                signer.SignatureHolderElement = doc.DocumentElement;
                signer.AddTbsNode("", "", "", "", new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
                signer.Sign(xsp);
                // With MinimizeLargeXMLFiles the time stamps are checked on copies too, not only made on them.
                WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles = true;
                try
                {
                    UpgradeAndValidate(XmlArchiveManager.GetSignatures(doc)[0], Tsa());
                }
                finally
                {
                    WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles = false;
                }
            }
        }

        /// <summary>BES, then T, X-L and A, each saved, read back and validated.</summary>
        private static void UpgradeAndValidate(XmlArchiveManager signature, TsHandler tsa)
        {
            WelvirexConfig cfg = Config();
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
            AssertTimeStampsMatch(signature, "A");
        }

        private static TsHandler Tsa()
        {
            StandInServerFixture fx = XmlTestSupport.Fixture;
            var tsa = new TsHandler(new TimeStampRequestSender { Url = fx.Server.TsaUrl, UserName = fx.Pki.TsaUser, Password = fx.Pki.TsaPassword, RequireAuthorization = true });
            tsa.Digestor = new DotNetSha256Digestor();
            return tsa;
        }

        /// <summary>Product defaults, with folders in a temporary directory and the stand-in roots trusted.</summary>
        private static WelvirexConfig Config()
        {
            // P009Support.Folder puts the stand-in roots into the default settings, which fill the
            // process's one root store.
            string dir = Path.Combine(P009.P009Support.Folder, "p012-" + Guid.NewGuid().ToString("N"));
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
            return cfg;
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

        /// <summary>Each time stamp's imprint matches the data the validator hashes for it; Validate's own code does not show a mismatch.</summary>
        private static void AssertTimeStampsMatch(XmlArchiveManager signature, string what)
        {
            foreach (TimeStampValues timeStamp in new XmlSignatureInfo(signature.SigCertInfo, signature.SignatureElement).TimeStamps)
                Assert.True(timeStamp.Verify(new ZalveRia.VerificationProvider()).Code == ResultCode.OK, what + ": " + timeStamp);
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
