using System;
using System.IO;
using CalvoTec.TimeStamping;
using Org.BouncyCastle.Security;
using Security.Tests.Helpers;
using StandIn;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using tr.com.welvirex.eimza.api.pki;
using Welvirex.CryptoHW;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P001
{
    /// <summary>
    /// The public API on the stand-in token: the default settings point at the adapter and at the
    /// stand-in server (the licence file of the defaults does not exist); a root and a signer
    /// certificate are made on the card once by Sertifikaci, with their keys.
    /// </summary>
    internal static class ApiCard
    {
        internal const string RootName = "P001 Root";
        internal const string SignerName = "P001 Signer";

        private static readonly object sync = new object();
        private static readonly List<byte[]> trusted = new List<byte[]>();
        private static bool made;

        internal static string Folder { get; private set; }

        /// <summary>
        /// The default settings, re-applied on every use: the default configuration is shared
        /// with the other parts' tests, so only what these tests need is added to it (store
        /// folders only where none exist, trusted roots added to the in-memory list).
        /// </summary>
        internal static ApiAyarlari Ayarlar
        {
            get
            {
                lock (sync)
                {
                    if (Folder == null)
                        Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p001-" + Environment.ProcessId)).FullName;
                    ApiAyarlari a = ApiAyarlari.VarsayilanAyarlar;
                    a.KartKutuphaneleri = Token.AdapterPath;
                    if (!Directory.Exists(a.KokSertifikaDeposu ?? "")) a.KokSertifikaDeposu = Dir("RootBase");
                    if (!Directory.Exists(a.SilDeposu ?? "")) a.SilDeposu = Dir("CrlBase");
                    if (!Directory.Exists(a.OcspDeposu ?? "")) a.OcspDeposu = Dir("OcspBase");
                    if (!Directory.Exists(a.IptalNoktalariDeposu ?? "")) a.IptalNoktalariDeposu = Dir("RevocationPoint");
                    a.KokSertifikaYuklemeAraligi = 0;
                    a.SilWebServisAdresi = StandInServerFixture.Shared.Server.CrlServiceUrl;
                    a.ZamandamgasiOzelSunucuAdresi = StandInServerFixture.Shared.Server.XmlTsaUrl;
                    List<byte[]> kokler = a.KokSertifikalariBinaryListesi ?? new List<byte[]>();
                    foreach (byte[] der in trusted.Concat(StandInServerFixture.Shared.TrustedDer()))
                    {
                        if (!kokler.Exists(k => k.AsSpan().SequenceEqual(der)))
                            kokler.Add(der);
                    }
                    a.KokSertifikalariBinaryListesi = kokler;
                    a.KokSertifikalariBinaryAl = true;
                    return a;
                }
            }
        }

        private static string Dir(string name)
        {
            string d = Path.Combine(Folder, name);
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>The first card, logged in (each call opens the module afresh, as the API does).</summary>
        internal static AkilliKart Card()
        {
            AkilliKart[] kartlar = AkilliKart.BilgisayaraTakiliAkilliKartlariAl(Ayarlar, false);
            Assert.NotEmpty(kartlar);
            Assert.True(kartlar[0].OturumAc(Token.UserPin), kartlar[0].OturumAcmaHatasi);
            if (!made)
            {
                // The card's certificate list is read when the module opens: open it again.
                Make(kartlar[0]);
                made = true;
                return Card();
            }
            return kartlar[0];
        }

        internal static Sertifika Root(AkilliKart kart)
        {
            return Find(kart, RootName);
        }

        internal static Sertifika Signer(AkilliKart kart)
        {
            return Find(kart, SignerName);
        }

        private static Sertifika Find(AkilliKart kart, string name)
        {
            foreach (Sertifika s in kart.Sertifikalar ?? new Sertifika[0])
            {
                if (s.KonuDN.Contains(name))
                    return s;
            }
            throw new InvalidOperationException(name + " is not on the card");
        }

        /// <summary>Key pairs, requests and certificates made through the API (job: the small CA).</summary>
        private static void Make(AkilliKart kart)
        {
            Sertifikaci ca = new Sertifikaci(kart);
            SertifikaTalebi kokTalebi = ca.SertifikaTalebiUret(new SertifikaTalepBilgisi { OrtakAd = RootName, Kurum = "P001", Ulke = "TR" },
                OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
            Sertifika kok = ca.KokSertifikaUret(kokTalebi, Production(1, true));
            trusted.Add(kok.Veri);

            SertifikaTalepBilgisi bilgi = new SertifikaTalepBilgisi { OrtakAd = SignerName, KimlikNo = "12345678901", Ulke = "TR" };
            bilgi.KonuAlternatifAdi.EPosta = "signer@p001.test";
            SertifikaTalebi talep = ca.SertifikaTalebiUret(bilgi, OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
            SertifikaUretimBilgileri sub = Production(2, false);
            NitelikIbareleriUzantisi nitelik = new NitelikIbareleriUzantisi();
            nitelik.NitelikIbareleri.Add(NitelikIbaresi.TK());
            nitelik.NitelikIbareleri.Add(NitelikIbaresi.Uygunluk());
            sub.SertifikaUzantilari.Add(nitelik);
            SertifikaIlkesi ilke = new SertifikaIlkesi { Tanimlayici = "2.16.792.1.2.1.1.5.7.1.9" };
            ilke.Niteliyiciler.Add(new IlkeNiteleyici { Tip = IlkeNiteleyiciTipi.KullaniciNotu, Aciklama = "Bu sertifika, 5070 sayılı Elektronik İmza Kanununa göre nitelikli elektronik sertifikadır." });
            SertifikaIlkeleriUzantisi ilkeler = new SertifikaIlkeleriUzantisi();
            ilkeler.SertifikaIlkeleri.Add(ilke);
            sub.SertifikaUzantilari.Add(ilkeler);
            // The root's CRL is published as a local file (the CRL downloader reads any URL).
            string silDosyasi = Path.Combine(Folder, "p001-root.crl");
            SilDagitimNoktalariUzantisi sdn = new SilDagitimNoktalariUzantisi();
            sdn.SilAdresleri.Add(new Uri(silDosyasi).AbsoluteUri);
            sub.SertifikaUzantilari.Add(sdn);
            ca.SertifikaUret(talep, sub, kok);

            SilUretimBilgileri sil = new SilUretimBilgileri { SilNumarasi = 1, Yayinlanma = DateTime.UtcNow.AddMinutes(-5), SonrakiGuncelleme = DateTime.UtcNow.AddDays(7), OzetAlgoritmasi = OzetTipi.SHA256, YetkiliAnahtarTanimlayicisiEklensin = true };
            File.WriteAllBytes(silDosyasi, new SilUretici(kok).Uret(sil));
        }

        internal static SertifikaUretimBilgileri Production(byte serial, bool root)
        {
            SertifikaUretimBilgileri sub = new SertifikaUretimBilgileri
            {
                BaslangicZamani = DateTime.UtcNow.AddHours(-1),
                BitisZamani = DateTime.UtcNow.AddYears(1),
                SeriNo = new byte[] { serial },
                OzetAlgoritmasi = OzetTipi.SHA256
            };
            AnahtarKullanimiUzantisi ku = new AnahtarKullanimiUzantisi();
            if (root)
            {
                ku.AnahtarKullanimlari.Add(AnahtarKullanimi.SertifikaImzalama);
                ku.AnahtarKullanimlari.Add(AnahtarKullanimi.SilImzalama);
                sub.SertifikaUzantilari.Add(new TemelKisitUzantisi { KokSertifikaMi = true });
            }
            else
            {
                ku.AnahtarKullanimlari.Add(AnahtarKullanimi.SayisalImza);
                ku.AnahtarKullanimlari.Add(AnahtarKullanimi.InkarEdilemezlik);
                ku.AnahtarKullanimlari.Add(AnahtarKullanimi.AnahtarSifreleme);
            }
            sub.SertifikaUzantilari.Add(ku);
            sub.SertifikaUzantilari.Add(new KonuAnahtarTanimlayiciUzantisi());
            sub.SertifikaUzantilari.Add(new OtoriteAnahtarTanimlayiciUzantisi());
            return sub;
        }

        /// <summary>A CMS over CmsTests.Veri made through the external-signer path of AracKutusu, signed by a stand-in PKI key.</summary>
        internal static ImzaliVeri ExternalCms(StandInCredential signer)
        {
            byte[] der = signer.Certificate.GetEncoded();
            byte[] attrs = AracKutusu.ImzaliOzellikleriOlustur(new Sertifika(der), Ozet.OzetAl(CmsTests.Veri, OzetTipi.SHA256));
            var rsa = SignerUtilities.GetSigner("SHA256withRSA");
            rsa.Init(true, signer.PrivateKey);
            rsa.BlockUpdate(attrs, 0, attrs.Length);
            return AracKutusu.ImzaliVeriOlustur(CmsTests.Veri, der, rsa.GenerateSignature(), attrs, OzetTipi.SHA256);
        }

        /// <summary>The handler ZamanDamgalanabilir.createTsHandler builds for the stand-in TSA and its account.</summary>
        internal static TsHandler TsHandler()
        {
            TimeStampRequestSender sender = new TimeStampRequestSender { Url = StandInServerFixture.Shared.Server.TsaUrl, UserName = "tsuser", Password = "tspass", RequireAuthorization = true };
            sender.Config = WelvirexConfig.DefaultConfig;
            return new TsHandler(sender) { Digestor = new DotNetSha256Digestor() };
        }

        /// <summary>The card's device, logged in: where the API's gated calls go after the licence check.</summary>
        internal static Device LoggedInDevice()
        {
            Device device = new Device(Ayarlar.KartKutuphaneleri, true);
            Assert.True(device.Login(device.Slots[0], Token.UserPin));
            return device;
        }

        /// <summary>A gated call refuses at the licence check: its message, possibly inside a type-initializer exception.</summary>
        internal static void AssertRefused(Action call)
        {
            Exception e = Assert.ThrowsAny<Exception>(call);
            Assert.StartsWith("Lisans", e.GetBaseException().Message);
        }
    }
}
