// DocumentValidator / SignatureValidator over documents signed on the
// stand-in token, and CertificateValidator on the stand-in PKI: chain to a trusted root, CRL and
// OCSP revocation through the stand-in server and the local stores, qualified-certificate checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CalvoTec;
using Security.Tests.Helpers;
using Security.Tests.P006;
using StandIn;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P009
{
    [Collection("Token")]
    public class ValidationTests
    {
        private static StandInServerFixture fx { get { return P009Support.Fx; } }
        private static readonly byte[] data = Encoding.UTF8.GetBytes("Doğrulanacak belge");

        private static CertificateInfo info(StandInCredential credential)
        {
            return new CertificateInfo(credential.Certificate.GetEncoded());
        }

        private static void assertCode(ResultCode expected, Result result)
        {
            // On failure the message carries the code and the whole validation log.
            Assert.True(expected == result.Code, result.Code + ": " + result.GetLog());
        }

        [Fact]
        public void Validators_accept_a_good_document_and_refuse_a_changed_or_revoked_one()
        {
            WelvirexConfig cfg = P009Support.Config(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly);
            var good = new Document(data);
            var revoked = new Document(data);
            using (var token = new LoggedInToken())
            {
                // Both documents are signed inside the token session; validation afterwards needs
                // only the CMS.
                good.Sign(P009Support.Signer(token.Device, fx.NewSigner("Dogrulanan Imzaci")), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
                revoked.Sign(P009Support.Signer(token.Device, fx.Revoked), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
            }
            var verifier = new ZalveRia.VerificationProvider();

            assertCode(ResultCode.Successful, new DocumentValidator { Config = cfg }.Validate(good.SignedData, verifier));
            assertCode(ResultCode.Successful, new SignatureValidator(good.SignatureInfos[0]) { Config = cfg }.Validate(verifier));

            byte[] changed = Encoding.UTF8.GetBytes("Değiştirilmiş belge");
            // The detached signature is paired with different content, so the message digest no
            // longer matches.
            Assert.NotEqual(ResultCode.Successful, new DocumentValidator { Config = cfg }.Validate(new Document(changed, good.DetachedSignedData), verifier).Code);

            Result refused = new DocumentValidator { Config = cfg }.Validate(revoked.SignedData, verifier);
            Assert.NotEqual(ResultCode.Successful, refused.Code);
            Assert.Contains("iptal", refused.GetLog(), StringComparison.OrdinalIgnoreCase);
        }
        [Fact]
        public void A_revoked_counter_signature_read_before_a_good_one_refuses_the_document()
        {
            // Two counter signatures on one signature; the one the DER SET puts first is revoked.
            WelvirexConfig cfg = P009Support.Config(RevocationCheckTypes.OCSP, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly);
            // The order of counter signatures is fixed by the DER SET encoding, not by the order
            // of signing, so which one gets revoked is decided only after reading back.
            StandInCredential[] counters = { fx.NewSigner("Seri Imzaci A"), fx.NewSigner("Seri Imzaci B") };
            var document = new Document(data);
            using (var token = new LoggedInToken())
            {
                document.Sign(P009Support.Signer(token.Device, fx.NewSigner("Seri Imzalanan")), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
                foreach (StandInCredential counter in counters)
                    document.SignatureInfos[0].SignOver(P009Support.Signer(token.Device, counter), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
            }
            List<SignatureInfo> read = new Document(document.SignedData).SignatureInfos[0].SignatureInfos;
            StandInCredential revoked = Array.Find(counters, c => c.Certificate.GetEncoded().AsSpan().SequenceEqual(read[0].Certificate.RawData));
            // Revoked after signing, so the revocation is visible only at validation time.
            fx.Pki.Revoke(revoked.Certificate, Org.BouncyCastle.Asn1.X509.CrlReason.KeyCompromise);
            Assert.Equal(2, read.Count);
            // The good counter signature is read second, so a result from it must not override the
            // earlier failure.
            Assert.NotEqual(revoked.Certificate.GetEncoded(), read[1].Certificate.RawData);

            Result r = new DocumentValidator { Config = cfg }.Validate(document.SignedData, new ZalveRia.VerificationProvider());
            Assert.NotEqual(ResultCode.Successful, r.Code);
            Assert.Contains("Sertifika geçersiz!", r.GetLog());
        }
        [Fact]
        public void CertificateValidator_checks_chain_revocation_expiry_and_qualification()
        {
            CertificateInfo good = info(fx.NewSigner("Sertifika Dogrulanan"));
            // Taken once the stand-in server is up, so its first CRLs are issued before it; whole
            // seconds, as in the CRL and OCSP times the stores compare it with.
            DateTime now = DateTime.UtcNow;
            // For example 12:00:00.7 becomes 12:00:00.
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            Func<RevocationCheckTypes, CrlCheckOption, OcspCheckOption, CertificateInfo, Result> validate = (check, crl, ocsp, cert) =>
                CertificateValidator.Validate(cert, CertificateType.SigningCertificate, now, P009Support.Config(check, crl, ocsp));

            // CRL from the distribution point, then from the CRL store that the first run filled.
            Result viaCrl = validate(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, good);
            assertCode(ResultCode.Successful, viaCrl);
            // The log lines show which path the check took, not only that it passed.
            Assert.Contains("Sil ESHS'de aranıyor", viaCrl.GetLog());
            Assert.Contains("Sertifikada nitelik ibareleri yer alıyor", viaCrl.GetLog());
            // Depends on the run above having filled the CRL store; the two calls must stay in
            // this order.
            Result crlStore = validate(RevocationCheckTypes.CRL, CrlCheckOption.Store, OcspCheckOption.EshsOnly, good);
            assertCode(ResultCode.Successful, crlStore);
            Assert.Contains("Sil store'da aranıyor", crlStore.GetLog());
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(WelvirexConfig.DefaultConfig.CrlBase, "CrlStore"), "*.crl"));

            // OCSP from the responder, then from the OCSP store.
            assertCode(ResultCode.Successful, validate(RevocationCheckTypes.OCSP, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, good));
            // Likewise, the store-only OCSP check relies on the responder call just before it.
            assertCode(ResultCode.Successful, validate(RevocationCheckTypes.OCSP, CrlCheckOption.ESHS, OcspCheckOption.LocalStoreOnly, good));

            // Roots from files in RootBase instead of the in-memory list (every configured root is
            // written, so tests of other parts that share the store see the same roots meanwhile).
            WelvirexConfig def = WelvirexConfig.DefaultConfig;
            string rootBase = Directory.CreateDirectory(Path.Combine(P009Support.Folder, "FileRoots")).FullName;
            // Other tests that lock the shared default config wait here while RootBase and the
            // root source are changed.
            lock (def)
            {
                for (int i = 0; i < def.BinaryRawRootCerts.Count; i++)
                    File.WriteAllBytes(Path.Combine(rootBase, i + ".cer"), def.BinaryRawRootCerts[i]);
                string oldBase = def.RootBase;
                try
                {
                    def.RootBase = rootBase;
                    def.UseBinaryRawRootCerts = false;
                    assertCode(ResultCode.Successful, validate(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, good));
                }
                finally
                {
                    def.UseBinaryRawRootCerts = true;
                    def.RootBase = oldBase;
                }
            }

            // Revoked (by CRL and by OCSP), expired, and not qualified are refused.
            CertificateInfo revoked = info(fx.Revoked);
            Result revokedByCrl = validate(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, revoked);
            Assert.NotEqual(ResultCode.Successful, revokedByCrl.Code);
            Assert.Contains("iptal listesi", revokedByCrl.GetLog());
            Assert.NotEqual(ResultCode.Successful, validate(RevocationCheckTypes.OCSP, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, revoked).Code);
            // Valid from three years ago until yesterday, so it has expired at the checked time.
            CertificateInfo expired = info(fx.Pki.Issue("expired", "CN=Expired Signer,SERIALNUMBER=12345678909,O=StandIn,C=TR", StandInPki.Kind.EndEntity, fx.Ca,
                "expired@example.com", null, now.AddYears(-3), now.AddDays(-1)));
            Assert.NotEqual(ResultCode.Successful, validate(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, expired).Code);
            // The TSA certificate lacks the qualified-certificate statements a signing certificate
            // needs.
            Result notQualified = validate(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly, info(fx.Tsa));
            Assert.NotEqual(ResultCode.Successful, notQualified.Code);
            Assert.Contains("Nitelik İbareleri", notQualified.GetLog());
        }
        [Fact]
        public void Revocation_falls_back_from_OCSP_to_CRL_when_no_response_is_found()
        {
            // A new certificate has no response in the OCSP store, so the CRL check that follows
            // OCSP in the chain decides.
            CertificateInfo fresh = info(fx.NewSigner("Yedek Kontrol"));
            DateTime now = DateTime.UtcNow;
            // With LocalStoreOnly, a fresh certificate has no stored OCSP response.
            Result r = CertificateValidator.Validate(fresh, CertificateType.SigningCertificate, now,
                P009Support.Config(RevocationCheckTypes.OcspCrl, CrlCheckOption.ESHS, OcspCheckOption.LocalStoreOnly));
            assertCode(ResultCode.Successful, r);
            Assert.Contains("SİL Kontrolü sonucunda sertifika geçerli", r.GetLog());
        }
        /// <summary>A custom CRL finder (as an API user writes one) over CRLs it was given.</summary>
        private sealed class GivenCrlFinder : CalvoTec.Validation.Crl.Find.CustomCrlFinderBase
        {
            private readonly List<byte[]> crls;

            public GivenCrlFinder(List<byte[]> crls)
            {
                this.crls = crls;
            }

            public override CalvoTec.Validation.Crl.Find.CustomCrlFinderBase Clone()
            {
                // The clone shares the same list of CRLs.
                return new GivenCrlFinder(crls);
            }

            protected override string message
            {
                get { return "Sil verilen listede aranıyor..."; }
            }

            protected override List<BelmeTo.Extras.CertificateListLite> getData()
            {
                var result = new List<BelmeTo.Extras.CertificateListLite>();
                foreach (byte[] der in crls)
                {
                    var crl = new BelmeTo.Extras.CertificateListLite();
                    crl.Decode(der);
                    result.Add(crl);
                }
                return result;
            }

            public override BelmeTo.Extras.CertificateListLite FindReferencedCrl(BelmeTo.ESF.CrlValidatedID crlRef)
            {
                // No referenced CRL is ever found through this finder; only getData supplies
                // lists.
                return null;
            }
        }

        [Fact]
        public void Custom_CRL_finder_is_taken_from_the_validation_config()
        {
            CertificateInfo good = info(fx.NewSigner("Ozel Sil Bulucu"));
            List<byte[]> crls;
            using (var http = new System.Net.Http.HttpClient())
                crls = new List<byte[]> { http.GetByteArrayAsync(fx.BaseUrl + "/crl/ca.crl").Result, http.GetByteArrayAsync(fx.BaseUrl + "/crl/root.crl").Result };
            WelvirexConfig cfg = P009Support.Config(RevocationCheckTypes.CRL, CrlCheckOption.Custom, OcspCheckOption.EshsOnly);
            cfg.CustomCrlFinder = new GivenCrlFinder(crls);

            // Checked at the second the CA's list was published: a list serves from its ThisUpdate on.
            DateTime published = new Org.BouncyCastle.X509.X509CrlParser().ReadCrl(crls[0]).ThisUpdate;
            Result r = CertificateValidator.Validate(good, CertificateType.SigningCertificate, published, cfg);
            assertCode(ResultCode.Successful, r);
            Assert.Contains("Sil verilen listede aranıyor", r.GetLog());
        }

        [Fact]
        public void Revoked_at_OCSP_is_invalid_and_not_retried_with_an_older_CRL()
        {
            // The CRLs are taken before the revocation, so only the OCSP responder knows of it: its
            // "revoked" must end the check as invalid, not hand over to the CRL check that follows.
            StandInCredential signer = fx.NewSigner("Ocsp Iptal");
            List<byte[]> crls;
            using (var http = new System.Net.Http.HttpClient())
                crls = new List<byte[]> { http.GetByteArrayAsync(fx.BaseUrl + "/crl/ca.crl").Result, http.GetByteArrayAsync(fx.BaseUrl + "/crl/root.crl").Result };
            // Revoked only after the CRLs were fetched, so the given lists do not name this
            // certificate.
            fx.Pki.Revoke(signer.Certificate, Org.BouncyCastle.Asn1.X509.CrlReason.KeyCompromise);
            WelvirexConfig cfg = P009Support.Config(RevocationCheckTypes.OcspCrl, CrlCheckOption.Custom, OcspCheckOption.EshsOnly);
            cfg.CustomCrlFinder = new GivenCrlFinder(crls);

            Result r = CertificateValidator.Validate(info(signer), CertificateType.SigningCertificate, DateTime.UtcNow, cfg);
            // The code must be Error, not merely a result other than Successful.
            assertCode(ResultCode.Error, r);
            Assert.Contains("Sertifika Geçerli Değil", r.Message);
            Assert.Contains("Ocsp cevabında yer alıyor", r.GetLog());
        }
    }
}
