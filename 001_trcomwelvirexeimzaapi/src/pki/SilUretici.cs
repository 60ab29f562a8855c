/*
 * Builds and signs a DER-encoded X.509 v2 certificate revocation list. SilUretici is tied at
 * construction to a signing certificate that must carry the CRL-signing key usage. The caller
 * fills a SilUretimBilgileri with times, digest, CRL number and revoked entries (through
 * IptalSertifikaEkle), then passes it to Uret. Uret copies the signer's subject as issuer, adds
 * the entries, a CRL number extension and optionally an authority key identifier, then signs the
 * encoded TBS list with the signer's smart card.
 */
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;
using Welvirex.Asn1Utils.X509Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.pki
{
    /// <summary>
    /// Sertifika İptal Listesi üreticisi
    /// </summary>
    public class SilUretici
    {
        /// <summary>
        /// SİL imzalama sertifikası
        /// </summary>
        public Sertifika SilImzalamaSertifikasi { get; private set; }

        /// <summary>
        /// SIL üretici oluşturulur
        /// </summary>
        /// <param name="silImzalamaSertifkasi">SİL imzalama sertifikası</param>
        public SilUretici(Sertifika silImzalamaSertifkasi)
        {
            // The signer's key usage is matched against the enum member's name as text; a null
            // certificate throws here before any check.
            if (!silImzalamaSertifkasi.AnahtarKullanimi.Contains(AnahtarKullanimi.SilImzalama.ToString()))
            {
                throw new Exception("Sertifika SİL imzalama yetkisine sahip değil!");
            }
            SilImzalamaSertifikasi = silImzalamaSertifkasi;
        }

        /// <summary>
        /// SIL üretir
        /// </summary>
        public byte[] Uret(SilUretimBilgileri sub)
        {
            // The signer's TBS certificate supplies both the issuer name and the public key used
            // below.
            TBSCertificate imzalayanSert = SilImzalamaSertifikasi.CertificateInfo.ToAsnCertificate().TbsCertificate;
            // One identifier is reused for the inner TBS signature field and the outer algorithm,
            // so the two always agree.
            SignatureAlgorithmIdentifier sigAlgId = getSignatureAlgId(
                SilImzalamaSertifikasi.AnahtarAlgoritmasi, sub.OzetAlgoritmasi);

            BelmeTo.X509.CertificateList crl = new BelmeTo.X509.CertificateList();
            // Round-tripping the subject through its encoding makes the CRL issuer identical to
            // the signer's subject.
            crl.TbsCertList.Issuer.Decode(imzalayanSert.Subject.Encode());
            // ToUniversalTime treats a value of Unspecified kind as local time and shifts it.
            crl.TbsCertList.NextUpdate.SetTime(TimeType.UTC, sub.SonrakiGuncelleme.ToUniversalTime());
            crl.TbsCertList.ThisUpdate.SetTime(TimeType.UTC, sub.Yayinlanma.ToUniversalTime());
            // The version field counts from zero, so 1 marks a v2 list, which the extensions below
            // need.
            crl.TbsCertList.Version.Value = 1; // v2
            crl.TbsCertList.Signature.Decode(sigAlgId.Encode());

            // With no entries added, the list is still produced, just without revoked
            // certificates.
            foreach (IptalSertifika s in sub.IptalSertifikalar)
            {
                crl.TbsCertList.RevokedCertificates.Add(s.ToAsn());
            }

            Extension crlNumExt = new Extension();
            // The well-known cRLNumber identifier; its value is the DER integer wrapped in the
            // extension's octet string.
            crlNumExt.ExtId.Value = "2.5.29.20";
            AsnInteger crlNum = new AsnInteger();
            crlNum.Value = sub.SilNumarasi;
            crlNumExt.ExtnValue.Octet = crlNum.Encode();
            crl.TbsCertList.CrlExtensions.Add(crlNumExt);

            // The authority key identifier is derived from the signer's public key and is marked
            // non-critical.
            if (sub.YetkiliAnahtarTanimlayicisiEklensin)
            {
                AuthorityKeyIdentifierBuilder akidb = new AuthorityKeyIdentifierBuilder(false, imzalayanSert.SubjectPublicKeyInfo);
                crl.TbsCertList.CrlExtensions.Add(akidb.ToExtension());
            }

            crl.SignatureAlgorithm.Decode(sigAlgId.Encode());
            // The signature covers the encoded TbsCertList, so every TBS field and extension must
            // be set before this call.
            crl.Signature.OctetString = araclar.AracKutusu.ImzalaRSA(
                SilImzalamaSertifikasi.AkilliKart, crl.TbsCertList.Encode(),
                imzalayanSert.SubjectPublicKeyInfo, sub.OzetAlgoritmasi);

            return crl.Encode();
        }

        /// <summary>
        /// Maps an RSA key plus digest to the matching sha-with-RSA identifier, for example SHA256
        /// gives the ...1.1.11 identifier; an unlisted RSA digest throws.
        /// </summary>
        private SignatureAlgorithmIdentifier getSignatureAlgId(SifrelemeAlgoritmasi sigAlg, OzetTipi digAlg)
        {
            SignatureAlgorithmIdentifier sigAlgId = new SignatureAlgorithmIdentifier();

            if (sigAlg == SifrelemeAlgoritmasi.RSA)
            {
                if (digAlg == OzetTipi.SHA1)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.5";
                }
                else if (digAlg == OzetTipi.SHA224)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.14";
                }
                else if (digAlg == OzetTipi.SHA256)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.11";
                }
                else if (digAlg == OzetTipi.SHA384)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.12";
                }
                else if (digAlg == OzetTipi.SHA512)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.13";
                }
                else
                {
                    throw new Exception("RSA için desteklenmeyen ozet algoritmasi: " + digAlg);
                }
            }

            return sigAlgId;
        }
    }

    /// <summary>
    /// SİL üretiminde kullanılacak bilgileri tutar
    /// </summary>
    public class SilUretimBilgileri
    {
        /// <summary>
        /// SIL numarası
        /// </summary>
        public int SilNumarasi { get; set; }

        /// <summary>
        /// SIL Yayınlanma zamanı (UTC)
        /// </summary>
        public DateTime Yayinlanma { get; set; }

        /// <summary>
        /// Sonraki SİL Güncellemesi zamanı (UTC)
        /// </summary>
        public DateTime SonrakiGuncelleme { get; set; }

        /// <summary>
        /// SİL imzalanırken kullanılacak özet algoritması
        /// </summary>
        public OzetTipi OzetAlgoritmasi { get; set; }

        /// <summary>
        /// SIL imzalayan sertifikanın parmak izini, SIL içerisine Extension olarak
        /// koyulsun mu?
        /// </summary>
        public bool YetkiliAnahtarTanimlayicisiEklensin { get; set; }

        /// <summary>
        /// SIL içindeki iptal sertifikaları listesi
        /// </summary>
        public List<IptalSertifika> IptalSertifikalar { get; private set; }

        /// <summary>
        /// SIl üretim bilgileri oluşturulur
        /// </summary>
        public SilUretimBilgileri()
        {
            // Starts empty; entries arrive through IptalSertifikaEkle.
            IptalSertifikalar = new List<IptalSertifika>();
        }

        /// <summary>
        /// SIL üretilirken kullanılack iptal
        /// sertifika bilgilerini listeye ekler
        /// </summary>
        public void IptalSertifikaEkle(Sertifika sertifika, DateTime iptalZamani, IptalSebebi sebep)
        {
            TBSCertificate tbsSertifika = sertifika.CertificateInfo.ToAsnCertificate().TbsCertificate;
            IptalSertifika ip = new IptalSertifika();
            // The serial number's raw octets are copied, so the entry names the certificate byte
            // for byte as it was issued.
            ip.SeriNo = tbsSertifika.SerialNumber.OctetString;
            ip.IptalZamani = iptalZamani;
            ip.Sebep = sebep;
            IptalSertifikalar.Add(ip);
        }
    }
}
