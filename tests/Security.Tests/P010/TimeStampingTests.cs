// Time stamps through each 010 handler, CAdES-T, CAdES archiving and the CRL web service,
// against the stand-in server (stubs/StandInServer).
using System;
using System.Collections.Generic;
using System.Text;
using CalvoTec;
using CalvoTec.Archive;
using CalvoTec.TimeStamp;
using CalvoTec.TimeStamping;
using Security.Tests.Helpers;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P010
{
    // The root store is one per process and reloads from the settings of each caller: these tests
    // run in the token tests' collection, one after another with the other validating tests.
    [Collection("Token")]
    public class TimeStampingTests
    {
        private static readonly byte[] data = Encoding.UTF8.GetBytes("Zaman damgası için veri");

        private static StandInServerFixture fx { get { return StandInServerFixture.Shared; } }

        /// <summary>
        /// With basic false, RequireAuthorization is off; this is the "header auth" case in the
        /// handler list.
        /// </summary>
        private static TimeStampRequestSender sender(string url, bool basic = true)
        {
            return new TimeStampRequestSender { Url = url, UserName = fx.Pki.TsaUser, Password = fx.Pki.TsaPassword, RequireAuthorization = basic };
        }

        private static TimeStampRequestSender kamusm()
        {
            // KamuSM logs in with the customer number as text and its own password, not the
            // generic TSA user.
            return new TimeStampRequestSender { Url = fx.Server.KamusmUrl, UserName = fx.Pki.KamusmCustomerNo.ToString(), Password = fx.Pki.KamusmPassword };
        }

        private static void assertOk(Result r, string what)
        {
            Assert.True(r.Code == ResultCode.Successful, what + ": " + r.Code + " " + r.GetLog());
        }

        [Fact]
        public void TimeStamper_gets_a_valid_token_through_each_handler()
        {
            var cfg = P010Config.Get();
            var handlers = new List<KeyValuePair<string, ITsHandler>>
            {
                new("generic, basic auth", new TsHandler(sender(fx.Server.TsaUrl))),
                new("generic, header auth", new TsHandler(sender(fx.Server.TsaUrl, false))),
                new("kamusm v1", new CalvoTec.TimeStamping.Kamusm.KamuSMTsHandler(kamusm())),
                new("kamusm v2", new CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler(kamusm())),
                new("welvirex", new WelvirexTsHandler(new TimeStampRequestSender { Config = cfg })),
                new("edelweb", new TsHandler(new EdelWebTsRequestSender { Url = fx.Server.OpenTsaUrl })),
            };
            // Each handler must pass three checks on the same bytes: stamp, verify and validate.
            // The handler name leads every failure message.
            foreach (var h in handlers)
            {
                TimeStampResult stamped = new TimeStamper(h.Value, new DotNetSha256Digestor()).GetTimeStampValue(data);
                assertOk(stamped.Result, h.Key);

                TimeStampResult verified = TimeStamper.VerifyTimeStamp(data, stamped.Data, cfg.VerificationProvider);
                assertOk(verified.Result, h.Key + " verify");

                // The validation time is now, so the token must already be valid at the moment it
                // is issued.
                var validator = new TimeStampValidator(TimeStampValues.Create(stamped.Data, data), DateTime.Now) { Config = cfg };
                assertOk(validator.Validate(cfg.VerificationProvider), h.Key + " validate");
            }
            // Another content does not match the token.
            TimeStampResult other = new TimeStamper(handlers[0].Value, new DotNetSha256Digestor()).GetTimeStampValue(data);
            // A fresh token from the first handler, checked against other bytes, must not verify.
            Assert.NotEqual(ResultCode.Successful, TimeStamper.VerifyTimeStamp(Encoding.UTF8.GetBytes("başka"), other.Data, cfg.VerificationProvider).Result.Code);
        }

        [Fact]
        public void TsHandler_fails_on_a_refused_account_or_a_rejected_request()
        {
            // Same URL and user as the working generic sender; only the password differs.
            var wrong = sender(fx.Server.TsaUrl);
            wrong.Password = "wrong";
            // The KamuSM endpoint rejects a request without its Identity header (status rejection, HTTP 200).
            foreach (var s in new[] { wrong, sender(fx.Server.KamusmUrl) })
            {
                var handler = new TsHandler(s);
                handler.Data = data;
                handler.Digestor = new DotNetSha256Digestor();
                Assert.NotEqual(ResultCode.Successful, handler.Process().Code);
            }
            // KamuSM V2 reads the rejection (wrong password in the Identity header) from the status.
            var kamu = kamusm();
            kamu.Password = "wrong";
            var v2 = new CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler(kamu);
            v2.Data = data;
            v2.Digestor = new DotNetSha256Digestor();
            Assert.NotEqual(ResultCode.Successful, v2.Process().Code);
        }

        /// <summary>
        /// Reparsed from the encoded SignedData, so later steps start from the bytes a receiver
        /// would get, not the in-memory signing object.
        /// </summary>
        private static Document signed()
        {
            var signer = new SoftSigner(fx.Signer);
            var doc = new Document(data);
            doc.Sign(signer, new List<Pkcs9Attribute>
            {
                new SigningTimeAttr(DateTime.Now),
                new SigningCertificateV2Attr(new DotNetSha256Digestor(), signer.SigningCertificate.RawData),
            });
            return new Document(doc.SignedData);
        }

        private static void assertValid(Document doc, WelvirexConfig cfg, string what)
        {
            var validator = new DocumentValidator { Config = cfg };
            assertOk(validator.Validate(doc.SignedData, cfg.VerificationProvider), what);
        }

        [Fact]
        public void AddTimeStamp_makes_a_valid_CAdES_T()
        {
            var cfg = P010Config.Get();
            var doc = signed();
            new ArchiveManager { Config = cfg }.AddTimeStamp(doc, new TsHandler(sender(fx.Server.TsaUrl)), TimeStampType.Signature);

            // Reparsed so the type and the time stamps are read from the encoded result.
            doc = new Document(doc.SignedData);
            Assert.Equal(SignatureType.EST, doc.SignatureInfos[0].SignatureType);
            Assert.Single(doc.SignatureInfos[0].GetTimeStamps(TimeStampType.Signature));
            assertValid(doc, cfg, "CAdES-T");
        }

        [Fact]
        public void Archive_C_XL_X1_X2_and_A_validate_at_each_step()
        {
            // The references come from the local stores, which the validations fill with CRLs.
            var cfg = P010Config.Get();
            // CRL checking only, so validation fills the local stores with CRLs that
            // AddArchiveReferences can draw on.
            cfg.RevocationCheck = RevocationCheckTypes.CrlCheck;
            var am = new ArchiveManager { Config = cfg };
            var tsa = new TsHandler(sender(fx.Server.TsaUrl));
            var doc = signed();
            // The order is fixed: T, then C references, then X type 1 and 2 stamps, then X-L
            // values, then the archive stamp. Each form builds on the one before it.
            am.AddTimeStamp(doc, tsa, TimeStampType.Signature);

            am.AddArchiveReferences(doc);
            doc = new Document(doc.SignedData);
            // After each step the document is reparsed and asserted, so a failure points to the
            // step that broke.
            Assert.Equal(SignatureType.ESC, doc.SignatureInfos[0].SignatureType);
            assertValid(doc, cfg, "C");

            am.AddTimeStamp(doc, tsa, TimeStampType.CAdES_X_T1);
            am.AddTimeStamp(doc, tsa, TimeStampType.CAdES_X_T2);
            doc = new Document(doc.SignedData);
            Assert.Single(doc.SignatureInfos[0].GetTimeStamps(TimeStampType.CAdES_X_T1));
            Assert.Single(doc.SignatureInfos[0].GetTimeStamps(TimeStampType.CAdES_X_T2));
            assertValid(doc, cfg, "X type 1 and 2");

            am.AddArchiveValues(doc);
            doc = new Document(doc.SignedData);
            assertValid(doc, cfg, "X-L");

            am.AddTimeStamp(doc, tsa, TimeStampType.Archive);
            doc = new Document(doc.SignedData);
            Assert.Equal(SignatureType.ESA, doc.SignatureInfos[0].SignatureType);
            assertValid(doc, cfg, "A");

            // EST straight to X-L with the helper (OCSP first, else CRL, per certificate): the OCSP
            // check hands a certificate without an OCSP reference on to the CRL check.
            var est = signed();
            am.AddTimeStamp(est, tsa, TimeStampType.Signature);
            // The helper works on the SignatureInfo of the unparsed document; the result is read
            // back only after reparsing.
            new ArchiveHelper { Config = cfg }.EST2ESXL(est.SignatureInfos[0]);
            est = new Document(est.SignedData);
            Assert.Equal(SignatureType.ESX_L, est.SignatureInfos[0].SignatureType);
            // Switched only for this validation, so the X-L built by the helper is checked along
            // the OCSP-then-CRL path.
            cfg.RevocationCheck = RevocationCheckTypes.OcspAndCrlCheck;
            assertValid(est, cfg, "EST to X-L");
        }

        [Fact]
        public void Certificate_validation_takes_crls_from_the_web_service()
        {
            var cfg = P010Config.Get();
            cfg.RevocationCheck = RevocationCheckTypes.CrlCheck;
            // Service is the only source, so a passing check must have taken its CRLs from the
            // second server.
            cfg.CrlCheckOptions = new List<CrlCheckOption> { CrlCheckOption.Service };
            // A second server over the same PKI answers only the web service: the certificates'
            // distribution points name the first one.
            using (var service = new StandIn.StandInServer(fx.Pki, StandIn.StandInServer.FreePort()).Start())
            {
                cfg.CrlWebServiceUrl = service.CrlServiceUrl;

                Result good = CertificateValidator.Validate(new CertificateInfo(fx.Signer.Certificate.GetEncoded()), CertificateType.SigningCertificate, DateTime.Now, cfg);
                assertOk(good, "good signer");
                // Shows the web service was actually asked, not just that validation passed.
                Assert.True(service.RequestCount > 0);

                Result revoked = CertificateValidator.Validate(new CertificateInfo(fx.Revoked.Certificate.GetEncoded()), CertificateType.SigningCertificate, DateTime.Now, cfg);
                // The revoked certificate must fail on the CRL that the web service hands out.
                Assert.NotEqual(ResultCode.Successful, revoked.Code);
            }
        }
    }
}
