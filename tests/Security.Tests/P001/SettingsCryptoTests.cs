using System.Text;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using Xunit;
using ZalneRio.Config;

namespace Security.Tests.P001
{
    /// <summary>Jobs: encryption (Sifreci); settings (ApiAyarlari load, save, Kopyala).</summary>
    [Collection("Token")]
    public class SettingsCryptoTests
    {
        [Fact]
        public void Symmetric_and_card_encryption_round_trip()
        {
            byte[] veri = Encoding.UTF8.GetBytes("gizli veri / secret data");

            string anahtar = Sifreci.SimetrikSifrelemeAnahtariOlustur(SifrelemeAlgoritmasi.Rijndael);
            Sifreci simetrik = new Sifreci(new SifrelemeParametreleri { SifrelemeYontemi = SifrelemeYontemi.Depo, SifrelemeAlgoritmasi = SifrelemeAlgoritmasi.Rijndael, SimetrikSifrelemeAnahtari = anahtar });
            byte[] sifreli = simetrik.Sifrele(veri);
            // Guards against an encryption that returns its input unchanged.
            Assert.NotEqual(veri, sifreli);
            Assert.Equal(veri, simetrik.SifreCoz(sifreli));

            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            Sifreci kartla = new Sifreci(new SifrelemeParametreleri { SifrelemeYontemi = SifrelemeYontemi.AkilliKart, SifrelemeAlgoritmasi = SifrelemeAlgoritmasi.RSA, Kart = kart, SertifikaVerisi = imzaci.Veri });
            byte[] rsa = kartla.Sifrele(veri);
            // RSA output is as long as the key modulus, so 256 bytes means a 2048-bit key on the
            // card.
            Assert.Equal(256, rsa.Length);
            Assert.Equal(veri, kartla.SifreCoz(rsa));
        }

        [Fact]
        public void Signature_profile_is_read_from_the_profile_folder()
        {
            // Ayarlar is shared by every test in the Token collection, so the folder is put back
            // in finally.
            ApiAyarlari a = ApiCard.Ayarlar;
            string eski = a.ImzaProfilleriDizini;
            string dizin = Directory.CreateDirectory(Path.Combine(ApiCard.Folder, "profiles")).FullName;
            byte[] profil = Encoding.UTF8.GetBytes("<SignaturePolicy>P3</SignaturePolicy>");
            // The file name is "cades_" plus the profile OID with dots turned into underscores, as
            // the Id check below shows.
            File.WriteAllBytes(Path.Combine(dizin, "cades_2_16_792_1_61_0_1_5070_3_2_1.xml"), profil);
            try
            {
                a.ImzaProfilleriDizini = dizin;
                ImzaProfili p = ImzaProfili.TanimliProfiliAl(TanimliImzaProfilleri.P3);
                Assert.Equal("2.16.792.1.61.0.1.5070.3.2.1", p.Id);
                // Ozet is the SHA-256 of the file bytes exactly as written, and Algorithm is the
                // SHA-256 OID.
                Assert.Equal(System.Security.Cryptography.SHA256.HashData(profil), p.Ozet);
                Assert.Equal("2.16.840.1.101.3.4.2.1", p.Algoritma);
            }
            finally
            {
                a.ImzaProfilleriDizini = eski;
            }
        }

        [Fact]
        public void Settings_are_copied_saved_and_loaded()
        {
            ApiAyarlari varsayilan = ApiCard.Ayarlar;
            // Kopyala gives an independent copy: changing kopya leaves varsayilan untouched, as
            // the check on SilDeposu shows.
            ApiAyarlari kopya = varsayilan.Kopyala();
            Assert.Equal(varsayilan.KartKutuphaneleri, kopya.KartKutuphaneleri);
            kopya.SilDeposu = "/tmp/p001-copy";
            kopya.OcspKontrolTipi = OcspIptalKontrolTipi.EshsDepo;
            kopya.SilKontrolTipi = new List<SilIptalKontrolTipi> { SilIptalKontrolTipi.Depo, SilIptalKontrolTipi.Servis };
            Assert.NotEqual("/tmp/p001-copy", varsayilan.SilDeposu);
            Assert.Equal(OcspIptalKontrolTipi.EshsDepo, kopya.OcspKontrolTipi);
            Assert.Equal(new[] { SilIptalKontrolTipi.Depo, SilIptalKontrolTipi.Servis }, kopya.SilKontrolTipi);

            // Saving writes the default settings to WelvirexApi.config beside the library, which
            // the next process loads; the file is put back as it was.
            string path = Path.Combine(Path.GetDirectoryName(typeof(ApiAyarlari).Assembly.Location), "WelvirexApi.config");
            // Null marks that no file existed, so finally deletes the written one instead of
            // restoring bytes.
            byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                // This is set on the defaults, not the copy, because VarsayilanAyarlariKaydet
                // saves only the defaults.
                varsayilan.ImzalamaZamaniTipi = ImzalamaZamaniTipi.ZamanDamgasi_BeyanEdilenImzalamaZamani;
                ApiAyarlari.VarsayilanAyarlariKaydet();
                WelvirexConfig loaded = new WelvirexConfig();
                loaded.Deserialize(path);
                Assert.Equal(varsayilan.SilDeposu, loaded.CrlBase);
                Assert.Equal(varsayilan.KartKutuphaneleri, loaded.CardLibs);
                Assert.Equal(SigningTimeLevel.TimeStampSigningTimeAttribute, loaded.SigningTimeLevel);
            }
            finally
            {
                if (before != null)
                    File.WriteAllBytes(path, before);
                else
                    File.Delete(path);
                // The shared defaults outlive this test, so the signing time level is set back
                // even when an assertion fails.
                varsayilan.ImzalamaZamaniTipi = ImzalamaZamaniTipi.ZamanDamgasi_BeyanEdilenImzalamaZamani_SimdikiZaman;
            }
        }
    }
}
