using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;
using Security.Tests.Helpers;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using Xunit;

namespace Security.Tests.P001
{
    /// <summary>
    /// Jobs: the low-level CMS work of AracKutusu (not gated) and reading signed data through
    /// ImzaliVeri/Imza; every CMS the API makes is also checked by BouncyCastle.
    /// </summary>
    [Collection("Token")]
    public class CmsTests
    {
        internal static readonly byte[] Veri = Encoding.UTF8.GetBytes("P001 imzalanacak veri");

        /// <summary>BouncyCastle verifies every signer (and counter-signer) of a CMS against its own certificate.</summary>
        internal static int BcVerify(byte[] cms, byte[] detachedContent)
        {
            CmsSignedData sd = detachedContent == null ? new CmsSignedData(cms) : new CmsSignedData(new CmsProcessableByteArray(detachedContent), cms);
            int n = 0;
            foreach (SignerInformation si in sd.GetSignerInfos().GetSigners())
            {
                X509Certificate cert = sd.GetCertificates().EnumerateMatches(si.SignerID).First();
                Assert.True(si.Verify(cert));
                n++;
                foreach (SignerInformation cs in si.GetCounterSignatures().GetSigners())
                {
                    Assert.True(cs.Verify(cert));
                    n++;
                }
            }
            return n;
        }

        [Fact]
        public void Detached_signature_over_a_digest_and_its_counter_signature()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);

            byte[] cms = AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(Veri, OzetTipi.SHA256), OzetTipi.SHA256);
            ImzaliVeri iv = new ImzaliVeri(Veri, cms);
            Assert.True(iv.ImzaliMi);
            Assert.Equal(imzaci.KonuDN, iv.Imzalar[0].ImzaciSertifikasi.KonuDN);
            Assert.Equal(Ozet.OzetAl(Veri, OzetTipi.SHA256), AracKutusu.MesajOzetiAl(iv));
            Assert.Equal(1, BcVerify(cms, Veri));
            // Every digest of OzetTipi signs, SHA-384 included.
            Assert.Equal(1, BcVerify(AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(Veri, OzetTipi.SHA384), OzetTipi.SHA384), Veri));

            Imza imza = iv.Imzalar[0];
            byte[] seri = AracKutusu.SeriImzala(kart, imzaci, Ozet.OzetAl(imza.ImzaDegeri, OzetTipi.SHA256), OzetTipi.SHA256);
            ImzaliVeri seriIle = AracKutusu.SeriImzaEkle(imza, seri);
            Assert.Single(seriIle.Imzalar[0].SeriImzalar);
            Assert.Equal(2, BcVerify(seriIle.ImzaliBelge, Veri));
        }

        [Fact]
        public void External_signer_gets_signed_attributes_and_the_cms_is_assembled_then_merged_and_a_signature_removed()
        {
            // The external ("mobile") signer is a software key: the stand-in PKI's signer.
            ImzaliVeri dis = ApiCard.ExternalCms(StandInServerFixture.Shared.Signer);
            Assert.Equal(1, BcVerify(dis.ImzaliBelge, null));

            AkilliKart kart = ApiCard.Card();
            ImzaliVeri kartla = new ImzaliVeri(Veri, AracKutusu.AyrikImzala(kart, ApiCard.Signer(kart), Ozet.OzetAl(Veri, OzetTipi.SHA256), OzetTipi.SHA256));
            ImzaliVeri birlesik = AracKutusu.ImzalariBirlestir(dis, kartla);
            Assert.Equal(2, birlesik.Imzalar.Length);
            Assert.Equal(2, BcVerify(birlesik.ImzaliBelge, null));

            Assert.True(AracKutusu.ImzaSil(birlesik, birlesik.Imzalar[1]));
            Assert.Single(birlesik.Imzalar);
            Assert.Equal(1, BcVerify(birlesik.ImzaliBelge, null));
        }

        [Fact]
        public void Signed_data_is_read_through_ImzaliVeri_Imza_and_its_info()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            ImzaliVeri iv = new ImzaliVeri(Veri, AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(Veri, OzetTipi.SHA256), OzetTipi.SHA256));

            Imza imza = iv.Imzalar[0];
            Assert.Equal(Veri, iv.ImzalananBelgeIcerigi);
            Assert.Contains(ApiCard.SignerName, iv.ImzaciSertifikalar[0].KonuDN);
            Assert.True(imza.ImzalamaTarihiBeyanEdilmisMi);
            Assert.InRange(imza.BeyanEdilenImzalamaTarihi, System.DateTime.Now.AddMinutes(-5), System.DateTime.Now.AddMinutes(5));
            Assert.Equal(ImzaTipi.BES, imza.Tip);
            Assert.Null(imza.SeriImzalar);
            Assert.NotNull(iv.BilgileriAl());
            string xml = iv.BilgileriXMLOlarakAl();
            Assert.Contains(ApiCard.SignerName, xml);
        }
    }
}
