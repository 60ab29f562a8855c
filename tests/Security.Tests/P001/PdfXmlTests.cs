using System.Security.Cryptography.Xml;
using System.Xml;
using CalvoTec.XmlSigning;
using iTextSharp.text.pdf;
using Security.Tests.Helpers;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using tr.com.welvirex.eimza.api.xmlimza;
using Welvirex.CryptoHW;
using Xunit;
using ZalneRio;
using ApiXmlImzaci = tr.com.welvirex.eimza.api.XmlImzaci;
using XmlImzalamaParametreleri = tr.com.welvirex.eimza.api.xmlimza.XmlImzalamaParametreleri;

namespace Security.Tests.P001
{
    /// <summary>
    /// Jobs: PAdES signing without a time stamp (PdfImzaci); XML signing and verification of the
    /// new API (XmlImzaciSarilmis, XmlImzaV2); the gated XML jobs (old XmlImzaci, XAdES upgrades
    /// through XmlImzaV2/XmlArsivci/ImzaliXml) refuse, and their work runs behind the check.
    /// </summary>
    [Collection("Token")]
    public class PdfXmlTests
    {
        internal static byte[] Pdf()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                iTextSharp.text.Document doc = new iTextSharp.text.Document();
                PdfWriter.GetInstance(doc, ms);
                doc.Open();
                doc.Add(new iTextSharp.text.Paragraph("P001"));
                doc.Close();
                return ms.ToArray();
            }
        }

        /// <summary>A visible signature on page 1 (page, area and the CMS room have no defaults).</summary>
        internal static PdfImzalamaParametreleri Parametreler()
        {
            PdfImzalamaParametreleri p = new PdfImzalamaParametreleri { Yer = "Ankara", Amac = "P001", Sayfa = 1, OnBellek = 16384 };
            p.ImzaAlaniBelirle(50, 50, 250, 100);
            return p;
        }

        static XmlDocument SignedXml(AkilliKart kart, Sertifika imzaci)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<Belge><Veri Id=\"veri\">Merhaba</Veri></Belge>");
            XmlImzaciSarilmis x = new XmlImzaciSarilmis(new XmlImzalamaParametreleri { ImzaYontemi = XmlImzaYontemi.AkilliKart, Kart = kart, ImzaciSertifika = imzaci });
            x.DokumanBelirle(doc);
            x.ImzalanacakDugumBilgisiEkle("Veri");
            x.ImzaDugumuBelirle("Belge");
            x.Imzala();
            return x.ImzaliDosyayiAl();
        }

        [Fact]
        public void Pdf_is_signed_without_a_time_stamp()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            PdfImzalamaParametreleri p = Parametreler();
            byte[] pdf = new PdfImzaci(kart, imzaci).Imzala(Pdf(), p);

            AcroFields af = new PdfReader(pdf).AcroFields;
            string name = Assert.Single(af.GetSignatureNames());
            PdfPkcs7 pk = af.VerifySignature(name);
            Assert.True(pk.Verify());
            Assert.Contains(ApiCard.SignerName, pk.SigningCertificate.SubjectDN.ToString());
            Assert.Equal("Ankara", pk.Location);

            // Signed again by the root: ImzaliPdf lists both signers; an unsigned PDF none.
            ImzaliPdf imzali = new ImzaliPdf(new PdfImzaci(kart, ApiCard.Root(kart)).Imzala(pdf, p));
            Assert.True(imzali.ImzaliMi);
            Assert.Equal(new[] { imzaci.KonuDN, ApiCard.Root(kart).KonuDN }, imzali.Imzalar.Select(i => i.ImzaciSertifikasi.KonuDN));
            Assert.False(new ImzaliPdf(Pdf()).ImzaliMi);
        }

        [Fact]
        public void Xml_is_signed_read_back_and_verified()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            XmlDocument doc = SignedXml(kart, imzaci);

            System.Security.Cryptography.Xml.SignedXml sx = new System.Security.Cryptography.Xml.SignedXml(doc);
            sx.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", System.Security.Cryptography.Xml.SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(sx.CheckSignature());

            XmlImzaV2 imza = Assert.Single(XmlImzaV2.ImzalariAl(doc));
            Assert.Equal(imzaci.KonuDN, imza.ImzaciSertifika.KonuDN);
            KontrolBilgisi kb = imza.GecerliliginiKontrolEt();
            Assert.True(kb.GecerlilikTipi == GecerlilikTipi.GECERLI, kb.Aciklama + " " + kb.HataDetaylari);

            // A changed signed node no longer verifies.
            ((XmlElement)doc.GetElementsByTagName("Veri")[0]).InnerText = "Değişti";
            Assert.NotEqual(GecerlilikTipi.GECERLI, XmlImzaV2.ImzalariAl(doc)[0].GecerliliginiKontrolEt().GecerlilikTipi);
        }

        [Fact]
        public void Xml_calls_refuse()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            XmlDocument doc = SignedXml(kart, imzaci);
            XmlImzaV2 imza = XmlImzaV2.ImzalariAl(doc)[0];
            ZamanDamgasiParametreleri zdp = new ZamanDamgasiParametreleri { SunucuAdresi = StandInServerFixture.Shared.Server.TsaUrl };

            ApiCard.AssertRefused(() => new ApiXmlImzaci(new tr.com.welvirex.eimza.api.araclar.XmlImzalamaParametreleri { ImzaYontemi = XmlImzaYontemi.AkilliKart, Kart = kart, ImzaciSertifika = imzaci }));
            ApiCard.AssertRefused(() => imza.XLongTipineCevir(zdp));
            ApiCard.AssertRefused(() => imza.ArsivZamanDamgasiEkle(zdp));
            ApiCard.AssertRefused(() => imza.SeriImzaEkle(new XmlImzalamaParametreleri { ImzaYontemi = XmlImzaYontemi.AkilliKart, Kart = kart, ImzaciSertifika = imzaci }));
            ApiCard.AssertRefused(() => new XmlArsivci());
            ApiCard.AssertRefused(() => new ImzaliXml(doc));
        }

        [Fact]
        public void Xml_old_signer_and_signature_time_stamp_behind_the_check()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            XmlDocument signed = SignedXml(kart, imzaci);
            byte[] der = imzaci.Veri;

            // XAdES-T, as XmlImzaV2/XmlArsivci do behind their checks.
            XmlElement sig = (XmlElement)signed.GetElementsByTagName("Signature", System.Security.Cryptography.Xml.SignedXml.XmlDsigNamespaceUrl)[0];
            new CalvoTec.XmlSigning.Api.XmlArchiveManager(sig).AddSignatureTimeStamp(ApiCard.TsHandler());
            Assert.Equal(SignatureType.EST, new XmlSignatureInfo(sig).SignatureType & SignatureType.EST);

            // The old enveloped signer, as XmlImzaci does behind its check.
            using (Device device = ApiCard.LoggedInDevice())
            {
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml("<Belge Id=\"b\"><Veri>Merhaba</Veri></Belge>");
                XmlSigner signer = XmlSignerFactory.CreateSigner(new CalvoTec.XmlSigning.XmlSigningParams
                {
                    SigningMode = CalvoTec.XmlSigning.SigningMode.Device,
                    Device = device,
                    SigningCertificate = new CertificateInfo(der)
                });
                // The old API returns the signature; the caller places it in the document.
                XmlElement imza = signer.SignEnveloped(doc, System.Security.Cryptography.Xml.SignedXml.XmlDsigSHA1Url, string.Empty);
                doc.DocumentElement.AppendChild(doc.ImportNode(imza, true));
                Assert.True(XmlSigner.Validate(doc, null));
                doc.DocumentElement.FirstChild.InnerText = "Değişti";
                Assert.False(XmlSigner.Validate(doc, null));
            }
        }
    }
}
