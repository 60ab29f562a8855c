// The start of the library: one console program over the public API. It runs on the stand-in
// token (stubs/token/setup.sh: SoftHSM2 behind the PKCS#11 adapter) and the stand-in server
// (stubs/StandInServer), and prints the result of each step.
//   dotnet run --project example [-- TOKEN_DIR [STANDIN_FOLDER]]
// TOKEN_DIR: the folder setup.sh printed (default ${TMPDIR:-/tmp}/security-token); the process
// needs SOFTHSM2_CONF=TOKEN_DIR/softhsm2.conf and LD_LIBRARY_PATH=TOKEN_DIR in its environment.
// STANDIN_FOLDER: the folder the stand-in server was started on (its standin.properties gives
// the address); without it no server address is set and the steps that use one say so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using tr.com.welvirex.eimza.api.pki;
using tr.com.welvirex.eimza.api.xmlimza;

static class Program
{
    static int Main(string[] args)
    {
        string tmp = Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp";
        string tokenDir = args.Length > 0 ? args[0] : Path.Combine(tmp, "security-token");
        string standInDir = args.Length > 1 ? args[1] : Path.Combine(tmp, "security-standin");
        string pin = Environment.GetEnvironmentVariable("TOKEN_USER_PIN") ?? "123456";
        string work = Path.Combine(tmp, "security-example");
        Directory.CreateDirectory(work);

        // Settings: card library = the adapter; every store folder and server address local.
        ApiAyarlari ayarlar = ApiAyarlari.VarsayilanAyarlar;
        ayarlar.KartKutuphaneleri = Path.Combine(tokenDir, "libp11adapter.so");
        ayarlar.KokSertifikaDeposu = Dir(work, "RootBase");
        ayarlar.SilDeposu = Dir(work, "CrlBase");
        ayarlar.OcspDeposu = Dir(work, "OcspBase");
        ayarlar.IptalNoktalariDeposu = Dir(work, "RevocationPoint");
        ayarlar.LisansDosyasi = Path.Combine(work, "WelvirexApi.Lic"); // no licence: gated calls refuse
        string sunucu = StandInAddress(standInDir);
        if (sunucu != null)
        {
            ayarlar.SilWebServisAdresi = sunucu + "/crl/crl.asmx";
            ayarlar.ZamandamgasiOzelSunucuAdresi = sunucu + "/ts.aspx";
        }
        Step("settings", "card library " + ayarlar.KartKutuphaneleri + ", stand-in server " + (sunucu ?? "(not found in " + standInDir + ")"));

        // 1. Cards and their certificates; log in.
        AkilliKart[] kartlar = AkilliKart.BilgisayaraTakiliAkilliKartlariAl(ayarlar, false);
        Step("cards", kartlar.Length + " card(s)");
        if (kartlar.Length == 0)
        {
            Console.WriteLine("No card: run stubs/token/setup.sh and set SOFTHSM2_CONF and LD_LIBRARY_PATH (see README).");
            return 1;
        }
        AkilliKart kart = kartlar[0];
        Step("card", kart + ", reader " + kart.KartOkuyucu.OkuyucuMarkasi + ", certificates " + (kart.Sertifikalar == null ? 0 : kart.Sertifikalar.Length));
        Step("login", kart.OturumAc(pin) ? "logged in" : "failed: " + kart.OturumAcmaHatasi);

        // 2. A small CA on the card: key pair + PKCS#10, a root, a signer certificate from it.
        Sertifikaci sertifikaci = new Sertifikaci(kart);
        SertifikaTalebi kokTalebi = sertifikaci.SertifikaTalebiUret(
            new SertifikaTalepBilgisi { OrtakAd = "Example Root", Kurum = "Example", Ulke = "TR" },
            OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
        Step("PKCS#10 request", kokTalebi.Pkcs10.Length + " bytes, check: " + kokTalebi.GecerliliginiKontrolEt().Aciklama);
        SertifikaUretimBilgileri kokBilgi = Uretim(1, true);
        Sertifika kok = sertifikaci.KokSertifikaUret(kokTalebi, kokBilgi);
        Step("root certificate", kok.KonuDN + ", serial " + kok.SeriNo);
        File.WriteAllBytes(Path.Combine(ayarlar.KokSertifikaDeposu, "example-root.cer"), kok.Veri);

        SertifikaTalepBilgisi imzaciBilgi = new SertifikaTalepBilgisi { OrtakAd = "Example Signer", KimlikNo = "12345678901", Ulke = "TR" };
        imzaciBilgi.KonuAlternatifAdi.EPosta = "signer@example.invalid";
        SertifikaTalebi imzaciTalebi = sertifikaci.SertifikaTalebiUret(imzaciBilgi, OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
        Step("request read back", imzaciTalebi.Bilgi.OrtakAd + " / " + imzaciTalebi.Bilgi.KimlikNo + " / " + imzaciTalebi.Bilgi.KonuAlternatifAdi.EPosta);
        Sertifika imzaci = sertifikaci.SertifikaUret(imzaciTalebi, Uretim(2, false), kok);
        Step("signer certificate", imzaci.KonuDN + ", issuer " + imzaci.EshsDN + ", key usage " + imzaci.AnahtarKullanimi);

        // 3. A detached CMS over a digest (AracKutusu), read back with ImzaliVeri.
        byte[] veri = Encoding.UTF8.GetBytes("Merhaba, dünya");
        byte[] ayrikImza = AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(veri, OzetTipi.SHA256), OzetTipi.SHA256);
        ImzaliVeri imzaliVeri = new ImzaliVeri(veri, ayrikImza);
        Step("detached CMS", ayrikImza.Length + " bytes, " + imzaliVeri.Imzalar.Length + " signature(s) by " + imzaliVeri.Imzalar[0].ImzaciSertifikasi.KonuDN);

        // 4. A CRL from the root (SilUretici).
        SilUretimBilgileri silBilgi = new SilUretimBilgileri
        {
            SilNumarasi = 1,
            Yayinlanma = DateTime.UtcNow,
            SonrakiGuncelleme = DateTime.UtcNow.AddDays(7),
            OzetAlgoritmasi = OzetTipi.SHA256,
            YetkiliAnahtarTanimlayicisiEklensin = true
        };
        silBilgi.IptalSertifikaEkle(imzaci, DateTime.UtcNow, IptalSebebi.IslemDurmasi);
        byte[] sil = new SilUretici(kok).Uret(silBilgi);
        File.WriteAllBytes(Path.Combine(work, "example.crl"), sil);
        Step("CRL", sil.Length + " bytes, 1 revoked entry, written to " + Path.Combine(work, "example.crl"));

        // 5. A PAdES signature without a time stamp (PdfImzaci).
        byte[] imzaliPdf = new PdfImzaci(kart, imzaci).Imzala(OrnekPdf(), new PdfImzalamaParametreleri { Yer = "Ankara", Amac = "Example" });
        File.WriteAllBytes(Path.Combine(work, "signed.pdf"), imzaliPdf);
        Step("PDF", imzaliPdf.Length + " bytes, written to " + Path.Combine(work, "signed.pdf"));

        // 6. An enveloped XML signature (XmlImzaciSarilmis), found again with XmlImzaV2.
        XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
        xml.LoadXml("<Belge><Veri Id=\"veri\">Merhaba</Veri></Belge>");
        XmlImzaciSarilmis xmlImzaci = new XmlImzaciSarilmis(new tr.com.welvirex.eimza.api.xmlimza.XmlImzalamaParametreleri
        {
            ImzaYontemi = XmlImzaYontemi.AkilliKart,
            Kart = kart,
            ImzaciSertifika = imzaci
        });
        xmlImzaci.DokumanBelirle(xml);
        xmlImzaci.ImzalanacakDugumBilgisiEkle("Veri");
        xmlImzaci.ImzaDugumuBelirle("Belge");
        xmlImzaci.Imzala();
        XmlDocument imzaliXml = xmlImzaci.ImzaliDosyayiAl();
        imzaliXml.Save(Path.Combine(work, "signed.xml"));
        List<XmlImzaV2> xmlImzalar = XmlImzaV2.ImzalariAl(imzaliXml);
        Step("XML", xmlImzalar.Count + " signature(s), id " + xmlImzaci.ImzaIdAl() + ", signer " + xmlImzalar[0].ImzaciSertifika.KonuDN);

        // 7. Encrypt for the signer certificate and decrypt with its key on the card (Sifreci).
        SifrelemeParametreleri sp = new SifrelemeParametreleri
        {
            SifrelemeYontemi = SifrelemeYontemi.AkilliKart,
            SifrelemeAlgoritmasi = SifrelemeAlgoritmasi.RSA,
            Kart = kart,
            SertifikaVerisi = imzaci.Veri
        };
        Sifreci sifreci = new Sifreci(sp);
        byte[] sifreli = sifreci.Sifrele(veri);
        Step("encryption", sifreli.Length + " bytes encrypted, decrypted: " + Encoding.UTF8.GetString(sifreci.SifreCoz(sifreli)));

        // 8. One gated call: without a licence it refuses at the licence check.
        try
        {
            Dogrulayici.GecerliliginiKontrolEt(imzaliVeri);
            Step("gated call", "ran (unexpected without a licence)");
        }
        catch (Exception e)
        {
            Step("gated call", "Dogrulayici.GecerliliginiKontrolEt refused: " + e.GetBaseException().Message);
        }

        kart.OturumKapat();
        Step("logout", kart.OturumAcikMi ? "still open" : "closed");
        return 0;
    }

    static void Step(string name, string result)
    {
        Console.WriteLine("[" + name + "] " + result);
    }

    static string Dir(string parent, string name)
    {
        string path = Path.Combine(parent, name);
        Directory.CreateDirectory(path);
        return path;
    }

    // The stand-in server writes its address as BaseUrl=... into standin.properties.
    static string StandInAddress(string folder)
    {
        string props = Path.Combine(folder, "standin.properties");
        if (!File.Exists(props))
            return null;
        foreach (string line in File.ReadAllLines(props))
        {
            if (line.StartsWith("BaseUrl="))
                return line.Substring("BaseUrl=".Length).TrimEnd('/');
        }
        return null;
    }

    static SertifikaUretimBilgileri Uretim(byte seriNo, bool kok)
    {
        SertifikaUretimBilgileri sub = new SertifikaUretimBilgileri
        {
            BaslangicZamani = DateTime.UtcNow.AddMinutes(-5),
            BitisZamani = DateTime.UtcNow.AddYears(1),
            SeriNo = new byte[] { seriNo },
            OzetAlgoritmasi = OzetTipi.SHA256
        };
        AnahtarKullanimiUzantisi ku = new AnahtarKullanimiUzantisi();
        if (kok)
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

    // A one-page PDF made with the PDF engine the library uses.
    static byte[] OrnekPdf()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            iTextSharp.text.Document doc = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph("Example document"));
            doc.Close();
            return ms.ToArray();
        }
    }
}
