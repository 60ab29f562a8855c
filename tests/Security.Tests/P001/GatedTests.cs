using CalvoTec;
using CalvoTec.Archive;
using CalvoTec.PdfSigning;
using CalvoTec.TimeStamp;
using Org.BouncyCastle.Cms;
using Security.Tests.Helpers;
using StandIn;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using Welvirex.CryptoHW;
using Xunit;
using ZalneRio;
using ZalneRio.Config;
using ZalveRia;

namespace Security.Tests.P001
{
    /// <summary>
    /// Gated jobs: each API call refuses at the licence check (no licence file exists), and the
    /// same work runs behind the check through the classes the API method calls after it.
    /// </summary>
    [Collection("Token")]
    public class GatedTests
    {
        static readonly byte[] Veri = CmsTests.Veri;

        static ZamanDamgasiParametreleri Zdp()
        {
            StandInServer s = StandInServerFixture.Shared.Server;
            return new ZamanDamgasiParametreleri { SunucuAdresi = s.TsaUrl, KullaniciAdi = "tsuser", Parola = "tspass", OzetAlgoritmasi = OzetTipi.SHA256, ESHS = ZamanDamgasiSaglayici.Diger };
        }

        /// <summary>
        /// CRLs are taken only when issued before or after the signing time, not in its second
        /// (CrlFinderBase): the stand-in issues CRLs on demand, so signing keeps a second apart.
        /// </summary>
        static ImzaliVeri StandInCmsApart(StandInCredential signer)
        {
            Thread.Sleep(1100);
            ImzaliVeri iv = ApiCard.ExternalCms(signer);
            Thread.Sleep(1100);
            return iv;
        }

        [Fact]
        public void Signing_calls_refuse()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            ImzaliVeri iv = new ImzaliVeri(Veri, AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(Veri, OzetTipi.SHA256), OzetTipi.SHA256));

            ApiCard.AssertRefused(() => new ImzaliVeri(Veri).ParalelImzaEkle(kart, imzaci, new ImzalamaParametreleri()));
            ApiCard.AssertRefused(() => new SODImzaliVeri(Veri).ParalelImzaEkle(kart, imzaci));
            ApiCard.AssertRefused(() => iv.Imzalar[0].SeriImzaEkle(kart, imzaci));
            ApiCard.AssertRefused(() => Sertifika.ImzalamaSertifikasiniAl());
        }

        [Fact]
        public void Parallel_sod_and_serial_signing_behind_the_check()
        {
            byte[] der = ApiCard.Signer(ApiCard.Card()).Veri;
            using (Device device = ApiCard.LoggedInDevice())
            {
                ISignatureProvider sp = new DeviceSignFactory(device).GetInstance(new CertificateInfo(der));
                sp.SetDigest(new DotNetSha256Digestor());

                Document doc = new Document(Veri);
                doc.Sign(sp, new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.Now) });
                doc.SignatureInfos[0].SignOver(sp, new List<Pkcs9Attribute>());
                ImzaliVeri iv = new ImzaliVeri(doc.SignedData);
                Assert.Single(iv.Imzalar[0].SeriImzalar);
                Assert.Equal(2, CmsTests.BcVerify(iv.ImzaliBelge, null));

                SODDocument sod = new SODDocument(Veri);
                sod.Sign(sp, new List<Pkcs9Attribute>());
                Assert.Equal("1.3.27.1.1.1", new CmsSignedData(sod.SignedData).SignedContentType.Id);
                Assert.Equal(1, CmsTests.BcVerify(sod.SignedData, null));
            }
        }

        [Fact]
        public void Verification_calls_refuse()
        {
            ImzaliVeri iv = ApiCard.ExternalCms(StandInServerFixture.Shared.Signer);
            ApiCard.AssertRefused(() => Dogrulayici.GecerliliginiKontrolEt(iv));
            ApiCard.AssertRefused(() => Dogrulayici.SertifikaGecerliliginiKontrolEt(iv.Imzalar[0].ImzaciSertifikasi, DateTime.Now, SertifikaTipi.ImzaciSertifika));
        }

        [Fact]
        public void Verification_behind_the_check_against_the_stand_in_pki()
        {
            ApiAyarlari a = ApiCard.Ayarlar;
            StandInServerFixture f = StandInServerFixture.Shared;
            WelvirexConfig cfg = WelvirexConfig.DefaultConfig;
            DocumentValidator validator = new DocumentValidator { Config = cfg };

            ImzaliVeri good = StandInCmsApart(f.Signer);
            Result ok = validator.Validate(new Document(good.ImzaliBelge), new VerificationProvider());
            Assert.True(ok.Code == ResultCode.Successful, ok.Message);
            Result cert = CertificateValidator.Validate(new CertificateInfo(f.Signer.Certificate.GetEncoded()), CertificateType.SigningCertificate, DateTime.Now, cfg);
            Assert.Equal(ResultCode.Successful, cert.Code);

            ImzaliVeri revoked = ApiCard.ExternalCms(f.Revoked);
            Assert.NotEqual(ResultCode.Successful, validator.Validate(new Document(revoked.ImzaliBelge), new VerificationProvider()).Code);
        }

        [Fact]
        public void Time_stamp_and_archive_calls_refuse()
        {
            ImzaliVeri iv = ApiCard.ExternalCms(StandInServerFixture.Shared.Signer);
            ApiCard.AssertRefused(() => ZamanDamgaci.ZamanDamgasiEkle(Veri, Zdp()));
            ApiCard.AssertRefused(() => ZamanDamgaci.ImzaZamanDamgasiEkle(iv, Zdp()));
            ApiCard.AssertRefused(() => Arsivci.ArsivReferanslariniEkle(iv));
            ApiCard.AssertRefused(() => Arsivci.ArsivZamanDamgasiEkle(iv, Zdp()));
        }

        [Fact]
        public void Time_stamps_archive_data_and_level_downgrade_behind_the_check()
        {
            ApiAyarlari a = ApiCard.Ayarlar;
            TimeStampResult ts = new TimeStamper(ApiCard.TsHandler(), new DotNetSha256Digestor()).GetTimeStampValue(Veri);
            Assert.Equal(ResultCode.Successful, ts.Result.Code);
            Assert.Equal(ResultCode.Successful, TimeStamper.VerifyTimeStamp(Veri, ts.Data, new VerificationProvider()).Result.Code);

            ImzaliVeri iv = StandInCmsApart(StandInServerFixture.Shared.Signer);
            Document doc = new Document(iv.ImzaliBelge);
            ArchiveManager.DefaultInstance.Config = WelvirexConfig.DefaultConfig;
            ArchiveManager.DefaultInstance.AddTimeStamp(doc, ApiCard.TsHandler(), TimeStampType.Signature);
            ImzaliVeri est = new ImzaliVeri(doc.SignedData);
            Assert.Equal(ImzaTipi.EST, est.Imzalar[0].Tip);
            Assert.Single(est.Imzalar[0].ImzaZamanDamgalari);

            // Level downgrade through the API (not gated): EST back to BES.
            AracKutusu.CAdESESTImzalariBESYap(est);
            Assert.Equal(ImzaTipi.BES, new ImzaliVeri(est.ImzaliBelge).Imzalar[0].Tip);

            ArchiveManager.DefaultInstance.AddArchiveReferencesAndValues(doc, DateTime.Now);
            Assert.Equal(ImzaTipi.ESXLONG, new ImzaliVeri(doc.SignedData).Imzalar[0].Tip);
        }

        [Fact]
        public void Xlong_signature_and_its_serial_signature_are_downgraded_to_est()
        {
            byte[] der = ApiCard.Signer(ApiCard.Card()).Veri;
            using (Device device = ApiCard.LoggedInDevice())
            {
                ISignatureProvider sp = new DeviceSignFactory(device).GetInstance(new CertificateInfo(der));
                sp.SetDigest(new DotNetSha256Digestor());
                Document doc = new Document(Veri);
                doc.Sign(sp, new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.Now) });
                doc.SignatureInfos[0].SignOver(sp, new List<Pkcs9Attribute>());
                Thread.Sleep(1100);
                ArchiveManager.DefaultInstance.Config = WelvirexConfig.DefaultConfig;
                foreach (SignatureInfo si in new[] { doc.SignatureInfos[0], doc.SignatureInfos[0].SignatureInfos[0] })
                {
                    ArchiveManager.DefaultInstance.AddTimeStamp(si, ApiCard.TsHandler(), TimeStampType.Signature);
                    ArchiveManager.DefaultInstance.AddArchiveReferencesAndValues(si, DateTime.Now);
                }
                ImzaliVeri iv = new ImzaliVeri(doc.SignedData);
                Assert.Equal(ImzaTipi.ESXLONG, iv.Imzalar[0].SeriImzalar[0].Tip);

                AracKutusu.CAdESXLongImzalariESTYap(iv);
                Imza est = new ImzaliVeri(iv.ImzaliBelge).Imzalar[0];
                Assert.Equal(new[] { ImzaTipi.EST, ImzaTipi.EST }, new[] { est.Tip, est.SeriImzalar[0].Tip });
            }
        }

        [Fact]
        public void Pdf_verification_refuses_and_runs_behind_the_check()
        {
            AkilliKart kart = ApiCard.Card();
            byte[] pdf = new PdfImzaci(kart, ApiCard.Signer(kart)).Imzala(PdfXmlTests.Pdf(), PdfXmlTests.Parametreler());
            ApiCard.AssertRefused(() => new ImzaliPdf(pdf).GecerliliginiKontrolEt());

            PdfSignerInfo[] infos = PdfSigner.validate(pdf, out List<byte[]> crls, out List<byte[]> ocsps);
            PdfSignerInfo info = Assert.Single(infos);
            Assert.False(info.IsTimeStamp);
            Result r = new DocumentValidator { Config = WelvirexConfig.DefaultConfig }.Validate(new Document(info.SignedData, info.SignatureValue), new VerificationProvider());
            Assert.True(r.Code == ResultCode.Successful, r.Message);
        }
    }
}
