// The start of the library: one console program over the public API. It runs on the stand-in
// token (stubs/token: SoftHSM2 behind the PKCS#11 adapter) and the stand-in server
// (stubs/StandInServer, started here in-process on 127.0.0.1), and prints the result of each step.
//   dotnet run --project example [-- TOKEN_DIR]
// TOKEN_DIR is the folder stubs/token/setup.sh set up (default ${TMPDIR:-/tmp}/security-token);
// if it holds no token yet, setup.sh is run for it first (needs gcc and softhsm2).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using StandIn;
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
        string pin = Environment.GetEnvironmentVariable("TOKEN_USER_PIN") ?? "123456";
        string work = Path.Combine(tmp, "security-example");
        if (Directory.Exists(work))
            Directory.Delete(work, true);
        Directory.CreateDirectory(work);

        // The stand-in token: set up once; the kernel32 shim goes where .NET looks for kernel32.dll.
        if (!File.Exists(Path.Combine(tokenDir, "libp11adapter.so")))
            SetUpToken(tokenDir);
        string shim = Path.Combine(AppContext.BaseDirectory, "libkernel32.dll.so");
        if (!File.Exists(shim))
            File.Copy(Path.Combine(tokenDir, "libkernel32.dll.so"), shim);

        // The stand-in server: CRL/OCSP/TSA/CRL service of a small PKI, on 127.0.0.1.
        using StandInServer sunucu = StandInServer.StartNew();

        // Settings: card library = the adapter; store folders local; server addresses at the
        // stand-in; the stand-in's CA certificates trusted; no licence file.
        ApiAyarlari ayarlar = ApiAyarlari.VarsayilanAyarlar;
        ayarlar.KartKutuphaneleri = Path.Combine(tokenDir, "libp11adapter.so");
        ayarlar.KokSertifikaDeposu = Dir(work, "RootBase");
        ayarlar.KokSertifikaYuklemeAraligi = 0;
        ayarlar.SilDeposu = Dir(work, "CrlBase");
        ayarlar.OcspDeposu = Dir(work, "OcspBase");
        ayarlar.IptalNoktalariDeposu = Dir(work, "RevocationPoint");
        ayarlar.LisansDosyasi = Path.Combine(work, "WelvirexApi.Lic");
        ayarlar.SilWebServisAdresi = sunucu.CrlServiceUrl;
        ayarlar.ZamandamgasiOzelSunucuAdresi = sunucu.XmlTsaUrl;
        File.WriteAllBytes(Path.Combine(ayarlar.KokSertifikaDeposu, "standin-root.cer"), sunucu.Pki.Authorities[0].Certificate.GetEncoded());
        File.WriteAllBytes(Path.Combine(ayarlar.KokSertifikaDeposu, "standin-ca.cer"), sunucu.Pki.Authorities[1].Certificate.GetEncoded());
        Step("settings", "card library " + ayarlar.KartKutuphaneleri + ", stand-in server " + sunucu.BaseUrl);

        // A card issuer's step, below the API: the stand-in PKI's signer certificate and key are
        // put on the card (a PKCS#12 imported into the token).
        StandInCredential standIn = sunucu.Pki.EndEntities[0];
        string pfx = Path.Combine(work, "standin-signer.pfx");
        Pkcs12Store store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("signer", new AsymmetricKeyEntry(standIn.PrivateKey), new[] { new X509CertificateEntry(standIn.Certificate) });
        using (FileStream f = File.Create(pfx))
            store.Save(f, "standin".ToCharArray(), new SecureRandom());
        using (Welvirex.CryptoHW.Device device = new Welvirex.CryptoHW.Device(ayarlar.KartKutuphaneleri, true))
        {
            device.Login(device.Slots[0], pin);
            new Welvirex.CryptoHW.TokenObjectManager(device).PfxImportToHSM(pfx, "standin");
        }

        // 1. Cards and their certificates; log in.
        AkilliKart[] kartlar = AkilliKart.BilgisayaraTakiliAkilliKartlariAl(ayarlar, false);
        Step("cards", kartlar.Length + " card(s)");
        if (kartlar.Length == 0)
        {
            Console.WriteLine("No card found in " + tokenDir + " (see README: stubs/token/setup.sh).");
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
        Step("PKCS#10 request", kokTalebi.Pkcs10.Length + " bytes, check: " + Ilk(kokTalebi.GecerliliginiKontrolEt().Aciklama));
        Sertifika kok = sertifikaci.KokSertifikaUret(kokTalebi, Uretim(1, null));
        Step("root certificate", kok.KonuDN + ", serial " + kok.SeriNo);
        File.WriteAllBytes(Path.Combine(ayarlar.KokSertifikaDeposu, "example-root.cer"), kok.Veri);

        SertifikaTalepBilgisi imzaciBilgi = new SertifikaTalepBilgisi { OrtakAd = "Example Signer", KimlikNo = "12345678901", Ulke = "TR" };
        imzaciBilgi.KonuAlternatifAdi.EPosta = "signer@example.invalid";
        SertifikaTalebi imzaciTalebi = sertifikaci.SertifikaTalebiUret(imzaciBilgi, OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
        Step("request read back", imzaciTalebi.Bilgi.OrtakAd + " / " + imzaciTalebi.Bilgi.KimlikNo + " / " + imzaciTalebi.Bilgi.KonuAlternatifAdi.EPosta);
        // The root's CRL is published as a file; the signer certificate names it as its CRL
        // distribution point.
        string silDosyasi = Path.Combine(work, "example-root.crl");
        Sertifika imzaci = sertifikaci.SertifikaUret(imzaciTalebi, Uretim(2, new Uri(silDosyasi).AbsoluteUri), kok);
        Step("signer certificate", imzaci.KonuDN + ", issuer " + imzaci.EshsDN + ", key usage " + imzaci.AnahtarKullanimi + ", qualified " + imzaci.NitelikliMi);

        // 3. A detached CMS over a digest (AracKutusu), read back with ImzaliVeri.
        byte[] veri = Encoding.UTF8.GetBytes("Merhaba, dünya");
        byte[] ayrikImza = AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(veri, OzetTipi.SHA256), OzetTipi.SHA256);
        ImzaliVeri imzaliVeri = new ImzaliVeri(veri, ayrikImza);
        Step("detached CMS", ayrikImza.Length + " bytes, " + imzaliVeri.Imzalar.Length + " signature(s) by " + imzaliVeri.Imzalar[0].ImzaciSertifikasi.KonuDN);

        // 4. The root's CRL (SilUretici), revoking a certificate of serial 99, published.
        SilUretimBilgileri silBilgi = new SilUretimBilgileri
        {
            SilNumarasi = 1,
            Yayinlanma = DateTime.UtcNow.AddMinutes(-5),
            SonrakiGuncelleme = DateTime.UtcNow.AddDays(7),
            OzetAlgoritmasi = OzetTipi.SHA256,
            YetkiliAnahtarTanimlayicisiEklensin = true
        };
        silBilgi.IptalSertifikalar.Add(new IptalSertifika { SeriNo = new byte[] { 99 }, IptalZamani = DateTime.UtcNow, Sebep = IptalSebebi.AnahtarRiski });
        byte[] sil = new SilUretici(kok).Uret(silBilgi);
        File.WriteAllBytes(silDosyasi, sil);
        Step("CRL", sil.Length + " bytes, 1 revoked entry, published at " + silDosyasi);

        // 5. An external ("mobile") signer: the API makes the signed attributes, the signer signs
        // them with its own key (here the stand-in PKI's signer), the API assembles the CMS.
        StandInCredential dis = sunucu.Pki.EndEntities[0];
        byte[] ozellikler = AracKutusu.ImzaliOzellikleriOlustur(new Sertifika(dis.Certificate.GetEncoded()), Ozet.OzetAl(veri, OzetTipi.SHA256));
        var rsa = SignerUtilities.GetSigner("SHA256withRSA");
        rsa.Init(true, dis.PrivateKey);
        rsa.BlockUpdate(ozellikler, 0, ozellikler.Length);
        ImzaliVeri disImza = AracKutusu.ImzaliVeriOlustur(veri, dis.Certificate.GetEncoded(), rsa.GenerateSignature(), ozellikler, OzetTipi.SHA256);
        ImzaliVeri ikiImza = AracKutusu.ImzalariBirlestir(imzaliVeri, disImza);
        Sertifika disSertifika = disImza.Imzalar[0].ImzaciSertifikasi;
        Step("external signer", disSertifika.Sahibi + " (" + disSertifika.KimlikNo + "), CRL at " + string.Join(", ", disSertifika.SilDagitimNoktalari) + "; merged CMS holds " + ikiImza.Imzalar.Length + " signatures");

        // 6. A PAdES signature without a time stamp (PdfImzaci).
        byte[] imzaliPdf = new PdfImzaci(kart, imzaci).Imzala(OrnekPdf(), PdfParametreleri());
        File.WriteAllBytes(Path.Combine(work, "signed.pdf"), imzaliPdf);
        Step("PDF", imzaliPdf.Length + " bytes, written to " + Path.Combine(work, "signed.pdf"));
        ImzaliPdf okunanPdf = new ImzaliPdf(imzaliPdf);
        Step("PDF read back", "signed: " + okunanPdf.ImzaliMi + ", signer: " + okunanPdf.Imzalar[0].ImzaciSertifikasi.Sahibi);

        // 7. An enveloped XML signature (XmlImzaciSarilmis), found again and verified with XmlImzaV2
        // (chain to the root in the root store, revocation from the published CRL).
        XmlDocument imzaliXml = XmlImzala(kart, imzaci);
        imzaliXml.Save(Path.Combine(work, "signed.xml"));
        List<XmlImzaV2> xmlImzalar = XmlImzaV2.ImzalariAl(imzaliXml);
        Step("XML", xmlImzalar.Count + " signature(s), signer " + xmlImzalar[0].ImzaciSertifika.KonuDN + ", written to " + Path.Combine(work, "signed.xml"));
        KontrolBilgisi xmlKontrol = xmlImzalar[0].GecerliliginiKontrolEt();
        Step("XML verification", GecerlilikTipi.GecerlilikTipiAl(xmlKontrol.GecerlilikTipi) + ": " + Ilk(xmlKontrol.Aciklama));

        // 8. The stand-in PKI's signer (put on the card at the start) signs XML; the signature is
        // verified against the stand-in server (CRL distribution point of its CA).
        byte[] standInDer = standIn.Certificate.GetEncoded();
        Sertifika standInSertifika = Array.Find(kart.Sertifikalar, x => x.Veri.AsSpan().SequenceEqual(standInDer));
        XmlDocument imzaliXml2 = XmlImzala(kart, standInSertifika);
        int istekler = sunucu.RequestCount;
        KontrolBilgisi xmlKontrol2 = XmlImzaV2.ImzalariAl(imzaliXml2)[0].GecerliliginiKontrolEt();
        Step("stand-in signer", standInSertifika.KonuDN + " on the card; XML verification: " + GecerlilikTipi.GecerlilikTipiAl(xmlKontrol2.GecerlilikTipi)
            + ": " + Ilk(xmlKontrol2.Aciklama) + " (" + (sunucu.RequestCount - istekler) + " request(s) to the stand-in server)");

        // 9. Encrypt for the signer certificate and decrypt with its key on the card (Sifreci).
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

        // 10. One gated call: without a licence it refuses at the licence check.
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
        Step("logout", "session closed");
        return 0;
    }

    static void Step(string name, string result)
    {
        Console.WriteLine("[" + name + "] " + result);
    }

    // Runs stubs/token/setup.sh (found above the working or the program folder) for tokenDir.
    static void SetUpToken(string tokenDir)
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (string d = start; !string.IsNullOrEmpty(d); d = Path.GetDirectoryName(d))
            {
                string script = Path.Combine(d, "stubs", "token", "setup.sh");
                if (!File.Exists(script))
                    continue;
                using (Process p = Process.Start("sh", new[] { script, tokenDir }))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                        throw new InvalidOperationException("stubs/token/setup.sh failed");
                }
                Step("token", "set up in " + tokenDir);
                return;
            }
        }
        throw new InvalidOperationException("stubs/token/setup.sh not found");
    }

    // The first line of a result text (the rest is the check log).
    static string Ilk(string aciklama)
    {
        return (aciklama ?? string.Empty).Split('\n')[0].Trim();
    }

    static string Dir(string parent, string name)
    {
        string path = Path.Combine(parent, name);
        Directory.CreateDirectory(path);
        return path;
    }

    // A root (silAdresi null) or a qualified signer certificate whose CRL is at silAdresi.
    static SertifikaUretimBilgileri Uretim(byte seriNo, string silAdresi)
    {
        SertifikaUretimBilgileri sub = new SertifikaUretimBilgileri
        {
            BaslangicZamani = DateTime.UtcNow.AddMinutes(-5),
            BitisZamani = DateTime.UtcNow.AddYears(1),
            SeriNo = new byte[] { seriNo },
            OzetAlgoritmasi = OzetTipi.SHA256
        };
        AnahtarKullanimiUzantisi ku = new AnahtarKullanimiUzantisi();
        if (silAdresi == null)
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
            NitelikIbareleriUzantisi nitelik = new NitelikIbareleriUzantisi();
            nitelik.NitelikIbareleri.Add(NitelikIbaresi.TK());
            nitelik.NitelikIbareleri.Add(NitelikIbaresi.Uygunluk());
            sub.SertifikaUzantilari.Add(nitelik);
            SertifikaIlkesi ilke = new SertifikaIlkesi { Tanimlayici = "2.16.792.1.2.1.1.5.7.1.9" };
            ilke.Niteliyiciler.Add(new IlkeNiteleyici { Tip = IlkeNiteleyiciTipi.KullaniciNotu, Aciklama = "Bu sertifika, 5070 sayılı Elektronik İmza Kanununa göre nitelikli elektronik sertifikadır." });
            SertifikaIlkeleriUzantisi ilkeler = new SertifikaIlkeleriUzantisi();
            ilkeler.SertifikaIlkeleri.Add(ilke);
            sub.SertifikaUzantilari.Add(ilkeler);
            SilDagitimNoktalariUzantisi sdn = new SilDagitimNoktalariUzantisi();
            sdn.SilAdresleri.Add(silAdresi);
            sub.SertifikaUzantilari.Add(sdn);
        }
        sub.SertifikaUzantilari.Add(ku);
        sub.SertifikaUzantilari.Add(new KonuAnahtarTanimlayiciUzantisi());
        sub.SertifikaUzantilari.Add(new OtoriteAnahtarTanimlayiciUzantisi());
        return sub;
    }

    // An enveloped XML signature of the node Veri by sertifika on the card (XmlImzaciSarilmis).
    static XmlDocument XmlImzala(AkilliKart kart, Sertifika sertifika)
    {
        XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
        xml.LoadXml("<Belge><Veri Id=\"veri\">Merhaba</Veri></Belge>");
        XmlImzaciSarilmis xmlImzaci = new XmlImzaciSarilmis(new tr.com.welvirex.eimza.api.xmlimza.XmlImzalamaParametreleri
        {
            ImzaYontemi = XmlImzaYontemi.AkilliKart,
            Kart = kart,
            ImzaciSertifika = sertifika
        });
        xmlImzaci.DokumanBelirle(xml);
        xmlImzaci.ImzalanacakDugumBilgisiEkle("Veri");
        xmlImzaci.ImzaDugumuBelirle("Belge");
        xmlImzaci.Imzala();
        return xmlImzaci.ImzaliDosyayiAl();
    }

    // A visible signature on page 1; page, area and the room for the CMS have no defaults.
    static PdfImzalamaParametreleri PdfParametreleri()
    {
        PdfImzalamaParametreleri p = new PdfImzalamaParametreleri { Yer = "Ankara", Amac = "Example", Sayfa = 1, OnBellek = 16384 };
        p.ImzaAlaniBelirle(50, 50, 250, 100);
        return p;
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
