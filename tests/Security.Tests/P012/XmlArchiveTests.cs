using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using CalvoTec.TimeStamping;
using CalvoTec.XmlSigning.Api;
using Security.Tests.Helpers;
using Security.Tests.P010;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P012
{
    /// <summary>Job 4: XAdES upgrades with XmlArchiveManager on the stand-in TSA, OCSP responder and CRL points.</summary>
    public class XmlArchiveTests
    {
        private static readonly StandInServerFixture fx = StandInServerFixture.Shared;

        [Fact]
        public void Upgrades_T_XL_XLType1_Archive_ValidateAfterEach()
        {
            WelvirexConfig cfg = P010Config.Get();
            var tsa = new TsHandler(new TimeStampRequestSender { Url = fx.Server.TsaUrl, UserName = fx.Pki.TsaUser, Password = fx.Pki.TsaPassword, RequireAuthorization = true });
            tsa.Digestor = new DotNetSha256Digestor();

            XmlDocument doc = SignedXades();
            XmlArchiveManager signature = XmlArchiveManager.GetSignatures(doc)[0];
            AssertValid(signature, cfg, "BES");

            signature.AddSignatureTimeStamp(tsa);
            signature = Reread(signature, SignatureType.EST);
            AssertValid(signature, cfg, "T");

            signature.XadeXLong(tsa);
            signature = Reread(signature, SignatureType.ESX_L);
            AssertValid(signature, cfg, "X-L");

            signature.AddArchiveTimeStamp(tsa);
            signature = Reread(signature, SignatureType.ESA);
            AssertValid(signature, cfg, "A");

            XmlArchiveManager type1 = XmlArchiveManager.GetSignatures(SignedXades())[0];
            type1.XadeXLongT1(tsa);
            type1 = Reread(type1, SignatureType.ESX_L_T1);
            AssertValid(type1, cfg, "X-L type 1");
        }

        /// <summary>An enveloped XAdES-BES made in two steps with the stand-in signer's key.</summary>
        private static XmlDocument SignedXades()
        {
            X509Certificate2 cert = XmlTestSupport.StoreCertificate();
            var certInfo = new CertificateInfo(cert.RawData);
            var xsp = new XmlSigningParams { SigningMode = SigningMode.Mobile, SigningCertificate = certInfo, DigestMethod = XmlTestSupport.Sha256, AddSignedProperties = true };
            XmlDocument doc = XmlTestSupport.NewDocument();
            var signer = new XmlMobileSignerEnveloped();
            signer.SetDocument(doc);
            signer.SignatureHolderElement = doc.DocumentElement;
            signer.AddTbsNode("", "", "", "", new XmlDsigEnvelopedSignatureTransform());
            byte[] value = XmlTestSupport.MobileSignData(signer.calculateHash(xsp), HashAlgorithmName.SHA256);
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
