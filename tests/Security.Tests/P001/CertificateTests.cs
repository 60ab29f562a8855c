using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Security.Tests.Helpers;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using tr.com.welvirex.eimza.api.pki;
using Xunit;

namespace Security.Tests.P001
{
    /// <summary>Jobs: certificate fields (Sertifika); the small CA (Sertifikaci, SertifikaTalebi, SilUretici, the extension classes).</summary>
    [Collection("Token")]
    public class CertificateTests
    {
        [Fact]
        public void Fields_of_a_qualified_certificate()
        {
            StandInServerFixture f = StandInServerFixture.Shared;
            Sertifika s = new Sertifika(f.Signer.Certificate.GetEncoded());

            Assert.Equal("12345678901", s.KimlikNo);
            Assert.Equal("Test Signer", s.Sahibi);
            Assert.Contains("StandIn CA", s.EshsDN);
            Assert.Equal(SifrelemeAlgoritmasi.RSA, s.AnahtarAlgoritmasi);
            Assert.Equal(2048, s.AnahtarBoyu);
            Assert.True(s.NitelikliMi);
            Assert.Contains("5070", s.KanunMetni);
            Assert.Contains("TKNES", s.NitelikliIbareleri);
            Assert.Contains(f.BaseUrl + "/crl/ca.crl", s.SilDagitimNoktalari);
            Assert.Contains("2.16.792.1.2.1.1.5.7.1.9", s.SertifikaIlkeleri);
            Assert.Equal(f.Signer.Certificate.SerialNumber, new BigInteger(s.SeriNo.Replace(" ", ""), 16));
            Assert.Equal(f.Signer.Certificate.NotAfter.ToLocalTime().Date, s.BitisTarihi.Date);
            Assert.Equal(s.YetkiliAnahtarTanimlayicisiHex, new Sertifika(f.Ca.Certificate.GetEncoded()).KonuAnahtarTanimlayicisiHex);
        }

        [Fact]
        public void Request_root_certificate_issued_certificate_and_crl()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika kok = ApiCard.Root(kart);
            Sertifikaci ca = new Sertifikaci(kart);

            SertifikaTalepBilgisi bilgi = new SertifikaTalepBilgisi { OrtakAd = "P001 Extensions", KimlikNo = "10000000146", Kurum = "P001", Ulke = "TR" };
            bilgi.KonuAlternatifAdi.EPosta = "ext@p001.test";
            bilgi.KonuAlternatifAdi.IP = "127.0.0.1";
            SertifikaTalebi talep = ca.SertifikaTalebiUret(bilgi, OzetTipi.SHA256, SifrelemeAlgoritmasi.RSA, 2048);
            Assert.Equal(GecerlilikTipi.GECERLI, talep.GecerliliginiKontrolEt().GecerlilikTipi);
            SertifikaTalebi okunan = new SertifikaTalebi(talep.Pkcs10);
            Assert.Equal("10000000146", okunan.Bilgi.KimlikNo);
            Assert.Equal("ext@p001.test", okunan.Bilgi.KonuAlternatifAdi.EPosta);
            Assert.Equal("127.0.0.1", okunan.Bilgi.KonuAlternatifAdi.IP);

            SertifikaUretimBilgileri sub = ApiCard.Production(3, false);
            SertifikaIlkesi ilke = new SertifikaIlkesi { Tanimlayici = "2.16.792.1.2.1.1.5.7.1.9" };
            ilke.Niteliyiciler.Add(new IlkeNiteleyici { Tip = IlkeNiteleyiciTipi.KullaniciNotu, Aciklama = "5070 sayılı kanun metni" });
            SertifikaIlkeleriUzantisi ilkeler = new SertifikaIlkeleriUzantisi();
            ilkeler.SertifikaIlkeleri.Add(ilke);
            sub.SertifikaUzantilari.Add(ilkeler);
            SilDagitimNoktalariUzantisi sdn = new SilDagitimNoktalariUzantisi();
            sdn.SilAdresleri.Add("http://127.0.0.1/p001.crl");
            sub.SertifikaUzantilari.Add(sdn);
            GelismisAnahtarKullanimiUzantisi gak = new GelismisAnahtarKullanimiUzantisi();
            gak.GelismisAnahtarKullanimlari.Add(GelismisAnahtarKullanimi.EPostaKoruma);
            sub.SertifikaUzantilari.Add(gak);
            Sertifika yeni = ca.SertifikaUret(talep, sub, kok);

            // The issued certificate verifies under the root key; its extensions read back.
            X509Certificate bcKok = new X509CertificateParser().ReadCertificate(kok.Veri);
            X509Certificate bcYeni = new X509CertificateParser().ReadCertificate(yeni.Veri);
            bcKok.Verify(bcKok.GetPublicKey());
            bcYeni.Verify(bcKok.GetPublicKey());
            Assert.Equal("5070 sayılı kanun metni", yeni.KanunMetni);
            Assert.Equal(new[] { "http://127.0.0.1/p001.crl" }, yeni.SilDagitimNoktalari);
            Assert.Contains(KeyPurposeID.id_kp_emailProtection.Id, bcYeni.GetExtendedKeyUsage().Select(o => o.Id));
            Assert.Equal("ext@p001.test", yeni.EPosta);

            // A CRL from the root revokes it with a reason.
            SilUretimBilgileri silBilgi = new SilUretimBilgileri { SilNumarasi = 7, Yayinlanma = DateTime.UtcNow, SonrakiGuncelleme = DateTime.UtcNow.AddDays(1), OzetAlgoritmasi = OzetTipi.SHA256, YetkiliAnahtarTanimlayicisiEklensin = true };
            silBilgi.IptalSertifikaEkle(yeni, DateTime.UtcNow, IptalSebebi.AnahtarRiski);
            X509Crl crl = new X509CrlParser().ReadCrl(new SilUretici(kok).Uret(silBilgi));
            crl.Verify(bcKok.GetPublicKey());
            Assert.Equal(bcKok.SubjectDN, crl.IssuerDN);
            X509CrlEntry entry = crl.GetRevokedCertificate(bcYeni.SerialNumber);
            Assert.NotNull(entry);
            Assert.Equal(CrlReason.KeyCompromise, DerEnumerated.GetInstance(Asn1Object.FromByteArray(
                entry.GetExtensionValue(X509Extensions.ReasonCode).GetOctets())).IntValueExact);
            Assert.True(crl.IsRevoked(bcYeni));
            Assert.False(crl.IsRevoked(bcKok));
        }

        [Fact]
        public void Alternative_name_of_a_standard_request_is_read()
        {
            // A PKCS#10 request from another tool carries the SAN in the PKCS#9 extensionRequest.
            var keys = TestPki.RsaKeys();
            var exts = new X509Extensions(new Dictionary<DerObjectIdentifier, X509Extension> {
                { X509Extensions.SubjectAlternativeName, new X509Extension(false, new DerOctetString(new GeneralNames(new GeneralName(GeneralName.Rfc822Name, "std@p001.test")))) } });
            var attr = new Org.BouncyCastle.Asn1.Pkcs.AttributePkcs(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new DerSet(exts));
            var req = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", keys.Private),
                new X509Name("CN=P001 Standard"), keys.Public, new DerSet(attr));
            Assert.Equal("std@p001.test", new SertifikaTalebi(req.GetEncoded()).Bilgi.KonuAlternatifAdi.EPosta);
        }
    }
}
