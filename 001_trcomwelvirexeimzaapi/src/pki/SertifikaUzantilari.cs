using Welvirex.Asn1Utils.X509Extensions;
using System.Collections.Generic;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.pki
{
    /// <summary>
    /// Anahtar Kullanım.
    /// Sertifikanın yapabileceği işlevleri belirtmek için kullanılır.
    /// </summary>
    public class AnahtarKullanimiUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Anahtar kullanımları
        /// </summary>
        public List<AnahtarKullanimi> AnahtarKullanimlari { get; private set; }

        /// <summary>
        /// Anahtar Kullanım Uzantısı oluşturulur
        /// </summary>
        public AnahtarKullanimiUzantisi()
        {
            // The list starts empty. If nothing is added, ToExtension returns null and no key
            // usage extension is produced.
            AnahtarKullanimlari = new List<AnahtarKullanimi>();
        }

        /// <summary>
        /// Each listed usage is added in order, and the Kritik flag is passed to the builder.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (AnahtarKullanimlari.Count > 0)
            {
                KeyUsageBuilder kub = new KeyUsageBuilder(Kritik);

                foreach (AnahtarKullanimi k in AnahtarKullanimlari)
                {
                    kub.KeyUsages.Add((BelmeTo.X509.KeyUsageFlags)k);
                }

                return kub.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Konu anahtar tanımlayıcısı (X509v3 SKI)
    /// </summary>
    public class KonuAnahtarTanimlayiciUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// When SPKI is unset, ToExtension returns null, so no subject key identifier is produced.
        /// </summary>
        internal BelmeTo.X509.SubjectPublicKeyInfo SPKI { get; set; }

        internal override BelmeTo.X509.Extension ToExtension()
        {
            // The identifier is derived from the public key by the builder. Without a key there is
            // nothing to derive from.
            if (SPKI != null)
            {
                SubjectKeyIdentifierBuilder skub
                    = new SubjectKeyIdentifierBuilder(Kritik, SPKI);
                return skub.ToExtension();
            }

            return null;
        }
    }

    /// <summary>
    /// Gelişmiş Anahtar kullanım. 
    /// Sertifikada bulunacak ek yetkiler belirtilir
    /// </summary>
    public class GelismisAnahtarKullanimiUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Ek anahtar kullanımları
        /// </summary>
        public List<GelismisAnahtarKullanimi> GelismisAnahtarKullanimlari { get; private set; }

        /// <summary>
        /// Gelişmiş Anahtar Kullanımı uzantısı oluşturulur
        /// </summary>
        public GelismisAnahtarKullanimiUzantisi()
        {
            GelismisAnahtarKullanimlari = new List<GelismisAnahtarKullanimi>();
        }

        /// <summary>
        /// An empty list yields null instead of an extended key usage extension with no entries.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (GelismisAnahtarKullanimlari.Count > 0)
            {
                ExtendedKeyUsageBuilder ekub = new ExtendedKeyUsageBuilder(Kritik);

                foreach (GelismisAnahtarKullanimi k in GelismisAnahtarKullanimlari)
                {
                    ekub.KeyUsages.Add((ExtendedKeyUsage)k);
                }

                return ekub.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Genel sertifika uzantısı, tanımlayıcı ve değeri kullanıcı tarafından verilir
    /// </summary>
    public class GenelSertifikaUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Uzantı değeri (ASN.1 Octet String)
        /// </summary>
        public byte[] Veri { get; set; }

        /// <summary>
        /// Uzantı Nesne Tanımlayıcısı (ASN.1 OID)
        /// </summary>
        public string Tanimlayici { get; set; }

        /// <summary>
        /// The value is emitted exactly as given, with no checks. Veri must already be the DER
        /// encoding of the extension value, and Tanimlayici a dotted OID.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            return new BelmeTo.X509.Extension()
            {
                ExtnValue = { Octet = this.Veri },
                Critical = { Value = this.Kritik },
                ExtId = { Value = this.Tanimlayici }
            };
        }
    }

    /// <summary>
    /// Konu alternatif adı uzantısı
    /// </summary>
    public class KonuAlternatifAdiUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// The constructor is internal, so instances can only be created inside this assembly.
        /// </summary>
        internal KonuAlternatifAdiUzantisi()
        { }

        /// <summary>
        /// Eposta adresi
        /// </summary>
        public string EPosta { get; set; }

        /// <summary>
        /// Internet adresi
        /// </summary>
        public string DNS { get; set; }

        /// <summary>
        /// IP adresi
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// URI
        /// </summary>
        public string URI { get; set; }

        /// <summary>
        /// The critical flag passed to the builder is always false, so Kritik has no effect on this
        /// extension.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            // This stays false unless at least one name is non-empty. Null and empty strings are
            // both skipped.
            bool gecerli = false;
            SubjectAlternativeNameBuilder sub = new SubjectAlternativeNameBuilder(false);
            // Names are added in a fixed order: e-mail, DNS, IP, then URI. At most one name of
            // each kind is added.
            if (!string.IsNullOrEmpty(EPosta))
            {
                gecerli = true;
                sub.AlternativeNames.Add(new AlternativeName(
                    Welvirex.Asn1Utils.X509Extensions.AlternativeNameType.EMail, EPosta));
            }

            if (!string.IsNullOrEmpty(DNS))
            {
                gecerli = true;
                sub.AlternativeNames.Add(new AlternativeName(
                    Welvirex.Asn1Utils.X509Extensions.AlternativeNameType.DNS, DNS));
            }

            if (!string.IsNullOrEmpty(IP))
            {
                gecerli = true;
                sub.AlternativeNames.Add(new AlternativeName(
                    Welvirex.Asn1Utils.X509Extensions.AlternativeNameType.IPAddress, IP));
            }

            if (!string.IsNullOrEmpty(URI))
            {
                gecerli = true;
                sub.AlternativeNames.Add(new AlternativeName(
                    Welvirex.Asn1Utils.X509Extensions.AlternativeNameType.URI, URI));
            }

            if (!gecerli)
            {
                return null;
            }
            else
            {
                return sub.ToExtension();
            }
        }

        /// <summary>
        /// Reads the names back from a decoded extension: the first name of each kind fills its
        /// field (as ToExtension writes at most one of each); other kinds are skipped.
        /// </summary>
        internal static KonuAlternatifAdiUzantisi FromSubjectAlternativeName(BelmeTo.X509.SubjectAlternativeName san)
        {
            KonuAlternatifAdiUzantisi kaa = new KonuAlternatifAdiUzantisi();
            foreach (BelmeTo.X509.GeneralName gn in san)
            {
                switch (gn.Type)
                {
                    case BelmeTo.X509.GeneralNameType.rfc822Name:
                        if (kaa.EPosta == null) kaa.EPosta = ((BelmeTo.AsnIA5String)gn.Value).Value;
                        break;
                    case BelmeTo.X509.GeneralNameType.dNSName:
                        if (kaa.DNS == null) kaa.DNS = ((BelmeTo.AsnIA5String)gn.Value).Value;
                        break;
                    case BelmeTo.X509.GeneralNameType.uniformResourceIdentifier:
                        if (kaa.URI == null) kaa.URI = ((BelmeTo.AsnIA5String)gn.Value).Value;
                        break;
                    case BelmeTo.X509.GeneralNameType.iPAddress:
                        if (kaa.IP == null) kaa.IP = new System.Net.IPAddress(((BelmeTo.AsnOctetString)gn.Value).Octet).ToString();
                        break;
                }
            }
            return kaa;
        }
    }

    /// <summary>
    /// Erişim tanımı. OAT uzantısı içerisindeki erişim noktalarının tanımlandığı sınıf
    /// </summary>
    public class ErisimTanimi
    {
        /// <summary>
        /// Erişim yöntemi
        /// </summary>
        public ErisimYontemi Yontem { get; set; }

        /// <summary>
        /// Erişim URL
        /// </summary>
        public string Uri { get; set; }
    }

    /// <summary>
    /// Sertifika nitelikleri uzantısı
    /// </summary>
    public class NitelikIbareleriUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Sertifika nitelikleri listesi
        /// </summary>
        public List<NitelikIbaresi> NitelikIbareleri { get; private set; }

        /// <summary>
        /// Sertifika Nitelikleri uzantısı oluşturulur
        /// </summary>
        public NitelikIbareleriUzantisi()
        {
            NitelikIbareleri = new List<NitelikIbaresi>();
        }

        /// <summary>
        /// Statements are added in list order. An empty list returns null.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (NitelikIbareleri.Count > 0)
            {
                QCStatementsBuilder qcsb = new QCStatementsBuilder(Kritik);
                foreach (NitelikIbaresi ni in NitelikIbareleri)
                {
                    qcsb.Statements.Add(ni.QCStatement);
                }
                return qcsb.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Otorite anahtar tanımlayıcısı (X509v3 AKI) sertifika uzantısı
    /// </summary>
    public class OtoriteAnahtarTanimlayiciUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// When SPKI is unset, no authority key identifier is produced.
        /// </summary>
        internal BelmeTo.X509.SubjectPublicKeyInfo SPKI { get; set; }

        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (SPKI != null)
            {
                AuthorityKeyIdentifierBuilder akub
                    = new AuthorityKeyIdentifierBuilder(Kritik, SPKI);
                return akub.ToExtension();
            }

            return null;
        }
    }

    /// <summary>
    /// Otorite erişim tanımı uzantısı
    /// </summary>
    public class OtoriteErisimTanimiUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Erişim tanımı oluşturulur
        /// </summary>
        public OtoriteErisimTanimiUzantisi()
        {
            ErisimTanimlari = new List<ErisimTanimi>();
        }

        /// <summary>
        /// Erişim tanımı listesi yayınlayıcı tarafından eklenir
        /// </summary>
        public List<ErisimTanimi> ErisimTanimlari { get; private set; }

        /// <summary>
        /// Each access description pairs a method with a URI, in list order. An empty list returns
        /// null.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (ErisimTanimlari.Count > 0)
            {
                AuthorityInfoAccessBuilder aiab = new AuthorityInfoAccessBuilder(Kritik);
                foreach (ErisimTanimi e in ErisimTanimlari)
                {
                    aiab.AccessDescriptions.Add(new AccessDescription((AccessMethod)e.Yontem, e.Uri));
                }

                return aiab.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Sertifika ilkeleri uzantısı
    /// </summary>
    public class SertifikaIlkeleriUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Sertifika ilkesi oluşturulur
        /// </summary>
        public SertifikaIlkeleriUzantisi()
        {
            SertifikaIlkeleri = new List<SertifikaIlkesi>();
        }

        /// <summary>
        /// Sertifika ilke listesi
        /// </summary>
        public List<SertifikaIlkesi> SertifikaIlkeleri { get; private set; }

        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (SertifikaIlkeleri.Count > 0)
            {
                CertificatePoliciesBuilder cpb = new CertificatePoliciesBuilder(Kritik);

                // A new PolicyInfo is created for each policy, so qualifiers are never shared
                // between policies.
                PolicyInfo policyInfo = null;

                foreach (SertifikaIlkesi si in SertifikaIlkeleri)
                {
                    policyInfo = new PolicyInfo();
                    policyInfo.SetIdentifier(si.Tanimlayici);

                    // A policy with no qualifiers is encoded with its identifier only.
                    foreach (IlkeNiteleyici passesNiteleme in si.Niteliyiciler)
                    {
                        policyInfo.AddQualifier((PolicyQualifierType)passesNiteleme.Tip, passesNiteleme.Aciklama);
                    }

                    cpb.PolicyInfos.Add(policyInfo);
                }

                return cpb.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Sertifika ilkesi, sertifika ilkesi uzantısı içerisine eklenir
    /// </summary>
    public class SertifikaIlkesi
    {
        /// <summary>
        /// Sertifika ilkesi oluşturulur
        /// </summary>
        public SertifikaIlkesi()
        {
            Niteliyiciler = new List<IlkeNiteleyici>();
        }

        /// <summary>
        /// Sertifika ilkesi tanımlayıcısı
        /// </summary>
        public string Tanimlayici { get; set; }

        /// <summary>
        /// İlke niteleyici listesi
        /// </summary>
        public List<IlkeNiteleyici> Niteliyiciler { get; private set; }
    }

    /// <summary>
    /// İlke niteleyici
    /// </summary>
    public class IlkeNiteleyici
    {
        /// <summary>
        /// Niteliyici tipi
        /// </summary>
        public IlkeNiteleyiciTipi Tip { get; set; }

        /// <summary>
        /// Açıklama
        /// </summary>
        public string Aciklama { get; set; }
    }

    /// <summary>
    /// sertifika uzantısı abstract sınıfı
    /// </summary>
    public abstract class SertifikaUzantisi
    {
        /// <summary>
        /// Implementations return null when they have nothing to encode.
        /// </summary>
        internal abstract BelmeTo.X509.Extension ToExtension();

        /// <summary>
        /// The constructor is internal, so only classes in this assembly can derive from this type.
        /// </summary>
        internal SertifikaUzantisi()
        { }

        /// <summary>
        /// Uzantının kritik olup olmaması
        /// </summary>
        public bool Kritik { get; set; }
    }

    /// <summary>
    /// Sıl dağıtım noktaları sertifika uzantısı
    /// </summary>
    public class SilDagitimNoktalariUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Sıl dağıtım noktaları oluşturulur
        /// </summary>
        public SilDagitimNoktalariUzantisi()
        {
            SilAdresleri = new List<string>();
        }

        /// <summary>
        /// Sıl adresleri listesi
        /// </summary>
        public List<string> SilAdresleri { get; private set; }

        /// <summary>
        /// One distribution point is created per address, in list order. An empty list returns
        /// null.
        /// </summary>
        internal override BelmeTo.X509.Extension ToExtension()
        {
            if (SilAdresleri.Count > 0)
            {
                CrlDistributionPointsBuilder cdpb = new CrlDistributionPointsBuilder(Kritik);

                foreach (string s in SilAdresleri)
                {
                    cdpb.Points.Add(new CrlDistributionPoint(s));
                }

                return cdpb.ToExtension();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Basit Kısıtlar Uzantısı
    /// </summary>
    public class TemelKisitUzantisi : SertifikaUzantisi
    {
        /// <summary>
        /// Temel sertifika kısıt uzantısı oluşturulur
        /// </summary>
        public TemelKisitUzantisi()
        {
            // -1 means no path length limit. Any negative value is treated the same way in
            // ToExtension.
            YolDerinligi = -1;
        }

        /// <summary>
        /// Bu sertifika kök sertifika ise True
        /// </summary>
        public bool KokSertifikaMi { get; set; }

        /// <summary>
        /// Sertifikanın dallanabileceği yol derinliği
        /// </summary>
        public int YolDerinligi { get; set; }

        internal override BelmeTo.X509.Extension ToExtension()
        {
            bool kritik = this.Kritik;
            bool kokSert = this.KokSertifikaMi;
            // Negative values become null, so the path length constraint is left out. Zero is kept
            // and encoded as a limit of 0.
            int? yolDerinligi = (this.YolDerinligi >= 0) ? (int?)this.YolDerinligi : null;

            BasicConstraintsBuilder bcb = new BasicConstraintsBuilder(kritik, kokSert, yolDerinligi);

            return bcb.ToExtension();
        }
    }
}
