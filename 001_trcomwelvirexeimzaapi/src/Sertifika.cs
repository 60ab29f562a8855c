using System;
using ZalneRio;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using BelmeTo.X509;
using BelmeTo;
using tr.com.welvirex.eimza.api.araclar;
using System.Collections.Generic;
using System.Text;
using CalvoTec.Validation.Root;
using Welvirex.CryptoHW;
using ZalneRio.Parsing;
using CalvoTec;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Dijital sertifikaya ilişkin bilgileri içeren ve birtakım işlemler yapmayı sağlayan sınıftır. Ayrıca sertifikaların okunduğu akıllı kart nesnesine ulaşmayı sağlar. Akıllı kartlardaki sertifikaları okumak için <see cref="Sertifika.SertifikalariAl()" /> metodu, imzalamada kullanılacak doğru sertifikanın bilgisini almak için <see cref="Sertifika.ImzalamaSertifikasiniAl()" /> metodunu kullanabilirsiniz.
    /// </summary>
    public sealed partial class Sertifika
    {
        /// <summary>
        /// Most getters re-parse the certificate through ToAsnCertificate on every call. Only the
        /// two key identifiers below are cached.
        /// </summary>
        private CertificateInfo certificate;
        private AkilliKart akilliKart;
        /// <summary>
        /// null means not read yet, an empty array means the extension is absent, and anything else
        /// is the cached identifier.
        /// </summary>
        private byte[] authKeyId;
        private byte[] subjKeyId;

        internal CertificateInfo CertificateInfo
        {
            get{
                return certificate;
            }
        }

        /// <summary>
        /// Sertifika nesnesi oluşturmayı sağlayan yapıcı metottur.
        /// </summary>
        /// <param name="certData">Sertifika bilgisini içeren ham veri, örneğin X509Certificate2 nesnesinin RawData özellik değeri</param>
        public Sertifika(byte[] certData)
            : this(certData, null)
        {
        }

        /// <summary>
        /// Sertifika nesnesi oluşturmayı sağlayan yapıcı metottur.
        /// </summary>
        /// <param name="certData">Sertifika bilgisini içeren ham veri, örneğin X509Certificate2 nesnesinin RawData özellik değeri</param>
        /// <param name="akilliKart">Sertifikanın alındığı akıllı kart nesnesi. Sertifikanın akıllı karttan geldiği durumlarda kullanılmalıdır.</param>
        public Sertifika(byte[] certData, AkilliKart akilliKart)
        {
            certificate = new CertificateInfo(certData);
            this.akilliKart = akilliKart;
        }

        /// <summary>
        /// Sertifika ile imzalama yapılabiliyor ise "True" değeri döner, aksi durumda "False" döner. Bu özellik sadece akıllı kartlar üzerinden alınan sertifikalarda "True" değerini döndürür.
        /// </summary>
        public bool ImzalamaYapabilirMi
        {
            get
            {
                if (akilliKart == null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        // Any token error, such as a removed card, reads as false rather than
                        // throwing.
                        return new TokenObjectManager(akilliKart.SigningDevice).HasPrivateKey(this.certificate, akilliKart.SlotId);
                    }
                    catch
                    {
                        return false;
                    }
                }

            }
        }

        /// <summary>
        /// Sertifikanın alındığı akıllı kart nesnesidir. Sertifika akıllı karttan alınmadıysa boş gelir. (Get)
        /// </summary>
        public AkilliKart AkilliKart
        {
            get
            {
                return akilliKart;
            }
        }
        
        /// <summary>
        /// Sertifikadaki açık anahtarın hexadecimal string olarak elde edildiği özellik(Get)
        /// </summary>
        public String AcikAnahtar
        {
            get
            {
                return certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.HexedecimalString;
            }
        }
        
        /// <summary>
        /// Sertifikanın anahtarının algoritması (RSA vs.)(Get)
        /// </summary>
        public SifrelemeAlgoritmasi AnahtarAlgoritmasi
        {
            get
            {
                // 1.2.840.113549.1.1.1 is rsaEncryption. Every other key type, EC included,
                // reports TANIMSIZ.
                if (certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Value == "1.2.840.113549.1.1.1")
                {
                    return SifrelemeAlgoritmasi.RSA;
                }
                else
                {
                    return SifrelemeAlgoritmasi.TANIMSIZ;
                }
            }
        }
        
        /// <summary>
        /// Sertifikanın açık anahtarının boyu (Bit) (Get)
        /// </summary>
        public Int32 AnahtarBoyu
        {
            get
            {
                // 140, 270 and 526 are DER sizes of an RSA public key with a 1024, 2048 or
                // 4096-bit modulus and a three-byte exponent. For 1024 bits: 3-byte sequence
                // header + 132-byte modulus + 5-byte exponent = 140. Any other length is returned
                // as a byte count, not bits.
                Int32 length = certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString.Length;
                if (length == 140)
                {
                    return 1024;
                }
                if (length == 270)
                {
                    return 2048;
                }
                else if (length == 526)
                {
                    return 4096;
                }
                return length;
            }
        }
        
        /// <summary>
        /// Kullanım/Uygulama alanlarına ilişkin bilgiler (Get)
        /// </summary>
        public String AnahtarKullanimi
        {
            get
            {
                Extension ext = BelmeTo.Utils.GetExtensionByOid(certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.15");
                try
                {
                    if (ext == null)
                    {
                        return String.Empty;
                    }
                    else
                    {
                        String keyUsageStr = String.Empty;
                        KeyUsage keyUsage = new KeyUsage();
                        keyUsage.Decode(ext.ExtnValue.Octet);
                        foreach (Object obj in Enum.GetValues(typeof(AnahtarKullanimi)))
                        {
                            // Every AnahtarKullanimi value whose bits overlap the decoded mask is
                            // listed, in enum declaration order.
                            if ((Convert.ToInt32(keyUsage.ValueAsInteger) & Convert.ToInt32(obj)) != 0)
                            {
                                keyUsageStr = keyUsageStr + obj.ToString() + ", ";
                            }
                        }
                        // Trim drops the trailing space and TrimEnd the final comma, leaving "A,
                        // B".
                        return keyUsageStr.Trim().TrimEnd(',');
                    }
                }
                catch (Exception ex)
                {
                    // An undecodable extension yields the same empty string as an absent one.
                    return String.Empty;
                }
            }
        }
        
        /// <summary>
        /// Yerel tarih/saat ile atılmış sertifika başlangıç tarihi (Get)
        /// </summary>
        public DateTime BaslangicTarihi
        {
            get
            {
                return this.certificate.NotBefore.ToLocalTime();
            }
        }
        
        /// <summary>
        /// Yerel tarih/saat ile atılmış sertifika bitiş tarihi (Get)
        /// </summary>
        public DateTime BitisTarihi
        {
            get
            {
                return this.certificate.NotAfter.ToLocalTime();
            }
        }
        
        /// <summary>
        /// Sertifikayı yayınlayan ESHS'nin ayırt edici adı bilgisi (Get)
        /// </summary>
        public String EshsDN
        {
            get
            {
                return this.certificate.IssuerX500Name;
            }
        }
        
        /// <summary>
        /// Sertifikayı yayınlayan ESHS'nin adı (Get)
        /// </summary>
        public String EshsAdi
        {
            get
            {
                return parseCN(this.EshsDN);
            }
        }
        
        /// <summary>
        /// Sertifikanın eşit olup olmadığını denetleyen yardımcı metot
        /// </summary>
        public bool EsitMi(Sertifika sertifika)
        {
            if (sertifika == null)
            {
                return false;
            }
            // Equality is by subject DN only, so two certificates of the same holder compare
            // equal. SertifikalariAl de-duplication and the signer match in PdfImzaci depend on
            // this.
            return this.certificate.SubjectX500Name == sertifika.certificate.SubjectX500Name;
        }
        
        /// <summary>
        /// Sertifikadaki e-posta adresi (Get)
        /// </summary>
        public String EPosta
        {
            get
            {
                return this.certificate.EMail;
            }
        }
        
        /// <summary>
        /// Sertifikanın imzalanmasında kullanılan imza algoritması bilgisi (Get)
        /// </summary>
        public String ImzaAlgoritmasi
        {
            get
            {
                String sigAlgorithm = certificate.ToAsnCertificate().TbsCertificate.Signature.Algorithm.Value;
                if (sigAlgorithm == "1.2.840.113549.1.1.5")
                {
                    return "Rsa.Sha1";
                }
                else if (sigAlgorithm == "1.2.840.113549.1.1.11")
                {
                    return "Rsa.Sha256";
                }
                else if (sigAlgorithm == "1.2.840.113549.1.1.13")
                {
                    return "Rsa.Sha512";
                }
                else if (sigAlgorithm == "1.2.840.113549.1.1.12")
                {
                    return "Rsa.Sha384";
                }
                return String.Empty;
            }
        }
        
        /// <summary>
        /// Sertifka sahibini kimlik numarası/vergi numarası (Get)
        /// </summary>
        public String KimlikNo
        {
            get
            {
                return this.certificate.GetSubjectName(NameType.TaxNumber);
            }
        }
        
        /// <summary>
        /// Sertifka sahibinin bağlı olduğu kurum/organizasyon (Get)
        /// </summary>
        public String Kurum
        {
            get
            {
                // Organization, department and title never return null. KimlikNo and Sahibi pass
                // through whatever GetSubjectName returns.
                return certificate.GetSubjectName(NameType.Organization) ?? "";
            }
        }
        
        /// <summary>
        /// Sertifka sahibinin kurum içindeki bağlı olduğu birim/departman (Get)
        /// </summary>
        public String Departman
        {
            get
            {
                return certificate.GetSubjectName(NameType.Department) ?? "";
            }
        }
        
        /// <summary>
        /// Sertifka sahibinin kurum içindeki ünvanı/mevkii (Get)
        /// </summary>
        public String Unvan
        {
            get
            {
                return certificate.GetSubjectName(NameType.Title) ?? "";
            }
        }
        
        /// <summary>
        /// Sertifika yetkili anahtar tanımlayıcı bilgisinin hex string olarak elde edildiği değer.(Get)
        /// </summary>
        public String YetkiliAnahtarTanimlayicisiHex
        {
            get
            {
                try
                {
                    if (this.YetkiliAnahtarTanimlayicisi != null)
                    {
                        return AracKutusu.HexaDecimalStringeCevir(this.YetkiliAnahtarTanimlayicisi);
                    }
                    return String.Empty;
                }
                catch
                {
                    return String.Empty;
                }
            }
        }
        
        /// <summary>
        /// Sertifikanın nitelikli sertifika beyanlarındaki TKNES kanun metni
        /// </summary>
        private String KanunMetniQCStatement()
        {
            try
            {
                // 1.3.6.1.5.5.7.1.3 is the qcStatements extension. Only the statement labelled
                // TKNES elsewhere in this class is read.
                Extension certExt = this.certificate.ToAsnCertificate().TbsCertificate.Extensions["1.3.6.1.5.5.7.1.3"];
                if (certExt == null)
                {
                    return null;
                }
                QCStatements statements = new QCStatements();
                statements.Decode(certExt.ExtnValue.Octet);
                String anistirma = null;
                foreach (QCStatement qcst in statements)
                {
                    if (qcst.StatementId.Value == "2.16.792.1.61.0.1.5070.1.1")
                    {
                        if (qcst.StatementInfo.RawData == null)
                        {
                            // A matching statement without info ends the search with null, so
                            // KanunMetni falls back to the policy text.
                            break;
                        }
                        anistirma = Encoding.UTF8.GetString(qcst.StatementInfo.RawData);
                        break;
                    }
                }

                return anistirma;
            }
            catch (Exception ex)
            {
                // Any decoding failure also returns null, which lets the fallback apply.
                return null;
            }
        }


        /// <summary>
        /// TKNES tarafından kullanılır.
        /// </summary>
        public String KanunMetni
        {
            get
            {
                String val = KanunMetniQCStatement();
                if (!String.IsNullOrEmpty(val))
                {
                    return val;
                }

                // Used when the QC statement is absent, empty or undecodable.
                return KanunMetniCertPolicies();
            }
        }
        
        

        /// <summary>
        /// Sertifika konu anahtar tanımlayıcı bilgisinin hex string olarak elde edildiği değer.(Get)
        /// </summary>
        public String KonuAnahtarTanimlayicisiHex
        {
            get
            {
                try
                {
                    if (this.KonuAnahtarTanimlayicisi != null)
                    {
                        return AracKutusu.HexaDecimalStringeCevir(this.KonuAnahtarTanimlayicisi);
                    }
                    return String.Empty;
                }
                catch
                {
                    return String.Empty;
                }
            }
        }
        
        /// <summary>
        /// KONTROL EDİLEBİLEN Nitelikli sertifika beyanı bilgisi (Get)
        /// </summary>
        public String NitelikliIbareleri
        {
            get
            {
                Certificate cert = this.certificate.ToAsnCertificate();
                // Unlike KanunMetni there is no catch here, so a malformed extension throws to the
                // caller.
                Extension tbsExt4 = cert.TbsCertificate.Extensions["1.3.6.1.5.5.7.1.3"];
                if (tbsExt4 == null)
                {
                    return String.Empty;
                }
                QCStatements qcStats = new QCStatements();
                qcStats.Decode(tbsExt4.ExtnValue.Octet);
                String str = String.Empty;
                foreach (QCStatement qcStat in qcStats)
                {
                    if (qcStat.StatementId.Value == "2.16.792.1.61.0.1.5070.1.1")
                    {
                        str = str + "TKNES: ";
                        if (qcStat.StatementInfo.RawData != null)
                        {
                            str = str + Encoding.UTF8.GetString(qcStat.StatementInfo.RawData);
                        }
                    }
                    else if (qcStat.StatementId.Value == "0.4.0.1862.1.1")
                    {
                        str = str + "ETSI Uygunluğu: ";
                        if (qcStat.StatementInfo.RawData != null)
                        {
                            str = str + Encoding.UTF8.GetString(qcStat.StatementInfo.RawData);
                        }
                    }
                    else if (qcStat.StatementId.Value == "0.4.0.1862.1.2")
                    {
                        str = str + "Limit: ";
                        // The limit is read through GetMonetaryLimit, not from this statement's
                        // data. It is shown as Amount × 10^Exponent, e.g. amount 5, exponent 3
                        // gives "5000" plus the currency type.
                        ZalneRio.MonetaryValue limit = this.certificate.GetMonetaryLimit();
                        if (limit != null)
                        {
                            str = str + Convert.ToString(limit.Amount * Math.Pow(10, limit.Exponent)) + " " + limit.Type.ToString();
                        }
                    }
                    else if (qcStat.StatementId.Value == "0.4.0.1862.1.3")
                    {
                        str = str + "Alıkoyma Periyodu: ";
                        if (qcStat.StatementInfo.RawData != null)
                        {
                            str = str + Encoding.UTF8.GetString(qcStat.StatementInfo.RawData);
                        }
                    }
                    else if (qcStat.StatementId.Value == "0.4.0.1862.1.4")
                    {
                        str = str + "SSCD: ";
                        if (qcStat.StatementInfo.RawData != null)
                        {
                            str = str + Encoding.UTF8.GetString(qcStat.StatementInfo.RawData);
                        }
                    }
                    // Every statement, recognised or not, adds a line break, so unknown statements
                    // appear as empty lines.
                    str = str + Environment.NewLine;
                }
                return str;
            }
        }
        
        /// <summary>
        /// Sertifikanın nitelikli olup olmadığını söyleyen özellik
        /// </summary>
        public Boolean NitelikliMi
        {
            get
            {
                Extension ext = this.certificate.ToAsnCertificate().TbsCertificate.Extensions["1.3.6.1.5.5.7.1.3"];
                if (ext == null)
                {
                    return false;
                }
                QCStatements statements = new QCStatements();
                statements.Decode(ext.ExtnValue.Octet);
                foreach (QCStatement current in statements)
                {
                    if (current.StatementId.Value == "2.16.792.1.61.0.1.5070.1.1")
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Sertifika hexadecimal formatta özet değeri (Get)
        /// </summary>
        public String OzetDegeri
        {
            get
            {
                // SHA-1 over the full DER encoding, which is the usual certificate thumbprint, as
                // hex.
                return AracKutusu.HexaDecimalStringeCevir(System.Security.Cryptography.SHA1.Create().ComputeHash(this.certificate.RawData));
            }
        }
        
        /// <summary>
        /// Sertifika sahibi bilgisi (Get)
        /// </summary>
        public String Sahibi
        {
            get
            {
                return this.certificate.GetSubjectName(NameType.CommonName);
            }
        }
        
        /// <summary>
        /// Sertifika hexadecimal formatta seri numarası (Get)
        /// </summary>
        public String SeriNo
        {
            get
            {
                return this.certificate.SerialNumber;
            }
        }
        
        /// <summary>
        /// Sertifika sahibinin ayırt edici adı bilgisi (Get)
        /// </summary>
        public String KonuDN
        {
            get
            {
                return this.certificate.SubjectX500Name;
            }
        }
        
        /// <summary>
        /// Sertifika ilkeleri bilgisi (Get)
        /// </summary>
        public String SertifikaIlkeleri
        {
            get
            {
                try
                {
                    Extension ext = BelmeTo.Utils.GetExtensionByOid(this.certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.32");
                    if (ext == null)
                    {
                        return String.Empty;
                    }
                    CertificatePolicies policies = new CertificatePolicies();
                    policies.Decode(ext.ExtnValue.Octet);
                    String policyStr = "";
                    foreach (PolicyInformation policyInfo in policies)
                    {
                        policyStr = policyStr + "İlke No: " + ((AsnOid)policyInfo.PolicyIdentifier).Value + Environment.NewLine;
                        // Each qualifier is tried as a BMPString first. If that fails, its raw
                        // bytes are shown as UTF-8.
                        foreach (PolicyQualifierInfo pqInfo in policyInfo.PolicyQualifiers)
                        {
                            policyStr = policyStr + "    İlke Bilgi No: " + ((AsnOid)pqInfo.PolicyQualifierId).Value + Environment.NewLine;
                            try
                            {
                                AsnBmpString str = new AsnBmpString();
                                str.Decode(pqInfo.Qualifier.RawData);
                                policyStr = policyStr + "    İlke Bilgi   : " + ((AsnString)str).Value + Environment.NewLine;
                            }
                            catch
                            {
                                policyStr = policyStr + "    İlke Bilgi   : " + Encoding.UTF8.GetString(pqInfo.Qualifier.RawData) + Environment.NewLine;
                            }
                        }
                        policyStr = policyStr + "-------------------------" + Environment.NewLine;
                    }
                    return policyStr;
                }
                catch
                {
                    // Any failure while reading policies gives an empty string instead of an
                    // exception.
                    return String.Empty;
                }
            }
        }
        /// <summary>
        /// Sertifikanın oluşturulduğu standardın sürüm bilgisi (Get)
        /// </summary>
        public String Surum
        {
            get
            {
                // The version field is zero-based, so a stored 2 shows as "V3".
                return "V" + (this.certificate.ToAsnCertificate().TbsCertificate.Version.Value + 1);
            }
        }
        
        /// <summary>
        /// Sertifikanın iptal bilgileri hakkında denetleme yapılacağı URL'ler (Get)
        /// </summary>
        public String[] SilDagitimNoktalari
        {
            get
            {
                try
                {
                    Extension ext = BelmeTo.Utils.GetExtensionByOid(this.certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.31");
                    if (ext == null)
                    {
                        // Callers get null, never an empty array, when the extension is absent,
                        // has no URLs or cannot be decoded.
                        return null;
                    }
                    CRLDistributionPoints crldPoints = new CRLDistributionPoints();
                    crldPoints.Decode(ext.ExtnValue.Octet);
                    List<String> crlUrlList = this.getCrlUrls(crldPoints);
                    if (crlUrlList.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return crlUrlList.ToArray();
                    }
                }
                catch
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Sertifikanın üst kök bilgisi (Get)
        /// </summary>
        public Sertifika UstKok
        {
            get
            {
                // The issuer is looked up in RootStore only. The returned Sertifika carries no
                // smart card.
                CertificateInfo issuerCertInfo = RootStore.GetIssuerCert(this.certificate);
                if (issuerCertInfo == null)
                {
                    return null;
                }
                return new Sertifika(issuerCertInfo.RawData);
            }
        }
        
        /// <summary>
        /// Sertifikanın zincirdeki bütün üst kök bilgilerine ulaşıldığı özellik (Get)
        /// </summary>
        public Sertifika[] UstKokler
        {
            get
            {
                List<CertificateInfo> rootCertChain = RootStore.GetRootCertChain(this.certificate);
                List<Sertifika> result = new List<Sertifika>();
                foreach (CertificateInfo certInfo in rootCertChain)
                {
                    result.Add(new Sertifika(certInfo.RawData));
                }
                // An empty chain is reported as null rather than an empty array.
                if (result.Count == 0)
                {
                    return null;
                }
                return result.ToArray();
            }
        }
        
        /// <summary>
        /// Sertifikanın ham biçimi (raw data) (Get)
        /// </summary>
        public Byte[] Veri
        {
            get
            {
                return this.certificate.RawData;
            }
        }
        
        /// <summary>
        /// Sertifika yetkili anahtar tanımlayıcı bilgisi (Get)
        /// </summary>
        public Byte[] YetkiliAnahtarTanimlayicisi
        {
            get
            {
                if (this.authKeyId == null)
                {
                    Extension ext2 = BelmeTo.Utils.GetExtensionByOid(certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.35");
                    if (ext2 == null)
                    {
                        // The empty array records "looked up, absent" so the extension is not
                        // searched again. Callers still get null.
                        this.authKeyId = new byte[0];
                        return null;
                    }
                    AuthorityKeyIdentifier akid = new AuthorityKeyIdentifier();
                    akid.Decode(ext2.ExtnValue.Octet);
                    this.authKeyId = ((AsnOctetString)akid.KeyIdentifier).Octet;
                }
                else if (this.authKeyId.Length == 0)
                {
                    return null;
                }
                return this.authKeyId;
            }
        }

        /// <summary>
        /// Sertifika konu anahtar tanımlayıcı bilgisi (Get)
        /// </summary>
        public Byte[] KonuAnahtarTanimlayicisi
        {
            get
            {
                if (this.subjKeyId == null)
                {
                    Extension ext2 = BelmeTo.Utils.GetExtensionByOid(certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.14");
                    if (ext2 == null)
                    {
                        // Same empty-array marker as for the authority key identifier.
                        this.subjKeyId = new byte[0];
                        return null;
                    }
                    SubjectKeyIdentifier skid = new SubjectKeyIdentifier();
                    skid.Decode(ext2.ExtnValue.Octet);
                    this.subjKeyId = ((AsnOctetString)skid).Octet;
                }
                else if (this.subjKeyId.Length == 0)
                {
                    return null;
                }
                return this.subjKeyId;
            }
        }
        
        /// <summary>
        /// Bilgi amaçlı olan ToString metodudur.
        /// </summary>
        /// <returns>Sertifika sahibinin ayırt edici adı (KonuDN) değeri geri döndürülür.</returns>
        public override String ToString()
        {
            return this.KonuDN;
        }
        
        /// <summary>
        /// Nesne 'değer eşliği' denetlenmesi
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            // List.Contains and other equality checks therefore use subject-DN equality.
            return obj is Sertifika && this.EsitMi(obj as Sertifika);
        }
        
        
        /// <summary>
        /// Bilgisayara takılı akıllı kartlar üzerindeki sertifikaları almamıza yarayan statik metottur.
        /// </summary>
        /// <returns>Sertifika nesneleri dizisi; bilgisayara takılı kart yoksa uzunluğu 0 olarak gelir.</returns>
        public static Sertifika[] SertifikalariAl()
        {
            return SertifikalariAl(ApiAyarlari.VarsayilanAyarlar);
        }
        
        /// <summary>
        /// Bilgisayara takılı akıllı kartlar üzerindeki sertifikaları verilen ayarlarla almamıza yarayan statik metottur.
        /// </summary>
        /// <returns>Sertifika nesneleri dizisi; bilgisayara takılı kart yoksa uzunluğu 0 olarak gelir.</returns>
        public static Sertifika[] SertifikalariAl(ApiAyarlari ayarlar)
        {
            List<Sertifika> temp = new List<Sertifika>();
            AkilliKart[] akilliKartlar = AkilliKart.BilgisayaraTakiliAkilliKartlariAl(ayarlar, true);
            Sertifika[] sertifikalar = null;
            foreach (AkilliKart kart in akilliKartlar)
            {
                sertifikalar = kart.Sertifikalar;
                if (sertifikalar != null && sertifikalar.Length != 0)
                {
                    foreach (Sertifika sert in sertifikalar)
                    {
                        // De-duplication is by subject DN, so a certificate whose subject matches
                        // an earlier one is dropped, even from another card.
                        if (!temp.Contains(sert))
                        {
                            temp.Add(sert);
                        }
                    }
                }
            }
            return temp.ToArray();
        }
        
        /// <summary>
        /// Bilgisayara takılı akıllı kartlardaki Sertifikalar arasından nitelikli olanlardaki imzalama yapmak için gerekli Sertifikayı okuyarak geri döndüren statik metod.
        /// </summary>
        /// <returns>İmzalamaya yönelik Sertifika nesnesi döner.</returns>
        public static Sertifika ImzalamaSertifikasiniAl()
        {
            // Only this overload checks the licence. Calling the ApiAyarlari overload directly
            // skips the check.
            Lisans.LisansKontroluYap(LisansTipi.Imzalama);
            return ImzalamaSertifikasiniAl(ApiAyarlari.VarsayilanAyarlar);
        }
        
        /// <summary>
        /// Bilgisayara takılı akıllı kartlardaki Sertifikalar arasından nitelikli olanlardaki imzalama yapmak için gerekli Sertifikayı okuyarak geri döndüren statik metod.
        /// </summary>
        /// <returns>İmzalamaya yönelik Sertifika nesnesi döner.</returns>
        public static Sertifika ImzalamaSertifikasiniAl(ApiAyarlari ayarlar)
        {
            AkilliKart kart = AkilliKart.ImzalamaYapilacakKartiAl(ayarlar);
            if (kart == null)
            {
                return null;
            }
            // The first certificate of the selected card is returned, so that card must expose at
            // least one certificate.
            return kart.Sertifikalar[0];
        }
        
        /// <summary>
        /// Bu metot sertifikada para limiti varsa geri döndürür.
        /// </summary>
        public Decimal ParaLimitDegeriniAl()
        {
            ZalneRio.MonetaryValue limit = certificate.GetMonetaryLimit();
            if (limit != null)
            {
                return (decimal)limit.Amount;
            }
            return Decimal.Zero;
        }
        
        /// <summary>
        /// Bu metot sertifikanın gelişmiş anahtar kullanımında MaliMühür onayı varsa "True" döndürür.
        /// </summary>
        public bool maliMuhurGelismisAnahtarKullanimiAl()
        {
            return certificate.ContainsMaliMuhurInExtKeyUsage;
        }
        
        /// <summary>
        /// Bu metot sertifikanın ilkelerinde MaliMühür onayı varsa "True" döndürür.
        /// </summary>
        public bool maliMuhurSertifikaIlkesiAl()
        {
            return certificate.ContainsMaliMuhurInCP;
        }
        
        /// <summary>
        /// Sertifikanın mali mühür olup olmadığını bulunduğu özellik (Get)
        /// </summary>
        public Boolean MaliMuhurMu
        {
            get
            {
                // Both the certificate policy and the extended key usage must carry the mark.
                return (certificate.ContainsMaliMuhurInCP && certificate.ContainsMaliMuhurInExtKeyUsage);
            }
        }
        
        /// <summary>
        /// Hash kodu metodu
        /// </summary>
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Verilen dizedeki CN= ile belirtilen metin parçasını ayıklar
        /// </summary>
        private static String parseCN(String dn)
        {
            // Takes the text after the first "CN" up to the next comma. For example "CN=Test CA,
            // O=Org" gives "=Test CA", and trimming '=' leaves "Test CA".
            int indexStart = dn.IndexOf("CN");
            if (indexStart < 0)
            {
                return String.Empty;
            }
            int indexEnd = dn.IndexOf(',', indexStart);
            if (indexEnd < 0)
            {
                indexEnd = dn.Length - 1;
            }
            indexStart = indexStart + 2;
            return dn.Substring(indexStart, indexEnd - indexStart).Trim(new Char[]
            {
                ' ',
                '\n',
                '\r',
                '='
            });
        }
        
        /// <summary>
        /// SIL Dağıtım noktalarının URL bilgisini ayıklar
        /// </summary>
        private List<String> getCrlUrls(CRLDistributionPoints crlDistributionPoints)
        {
            List<String> list = new List<String>();
            foreach (DistributionPoint distPoint in crlDistributionPoints)
            {
                // One distribution point can give several names, and all are appended in order.
                string[] urls = (new DistributionPointParser(distPoint)).DistributionPointName;
                list.AddRange(urls);
            }
            return list;
        }


        internal KontrolBilgisi GecerliliginiKontrolEt(DateTime tarih, SertifikaTipi sertifikaTipi)
        {
            return GecerliliginiKontrolEt(tarih, sertifikaTipi, ApiAyarlari.VarsayilanAyarlar);
        }

        internal KontrolBilgisi GecerliliginiKontrolEt(DateTime tarih, SertifikaTipi sertifikaTipi, ApiAyarlari ayarlar)
        {
            // The licence is checked before validation, so an unlicensed Dogrulama throws before
            // any network or chain work.
            Lisans.LisansKontroluYap(LisansTipi.Dogrulama);
            // SertifikaTipi is cast straight to CertificateType, so both enums must keep identical
            // numeric values.
            return new KontrolBilgisi(CertificateValidator.Validate(this.certificate, (CertificateType)sertifikaTipi, tarih, ayarlar.Config));
        }



    }

}
