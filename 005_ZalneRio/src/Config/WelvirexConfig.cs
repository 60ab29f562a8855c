using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;

namespace ZalneRio.Config
{
    /// <summary>
    /// Tüm Configlerin bulunduğu sınıftır.
    /// </summary>
    public class WelvirexConfig
    {
        /// <summary>
        /// Lazily created and never locked, so two threads reaching DefaultConfig first may each
        /// build one, and the last write wins.
        /// </summary>
        private static WelvirexConfig defaultConfig;


        /// <summary>
        /// Boş konfigürasyon objesi oluşturur.
        /// </summary>
        public WelvirexConfig()
        {

        }

        /// <summary>
        /// config dosyasından configleri yükler
        /// hata alınırsa default configleri yükler
        /// </summary>
        /// <returns>WelvirexConfig</returns>
        public static WelvirexConfig DefaultConfig
        {
            get
            {
                if (defaultConfig == null)
                {
                    try
                    {
                        defaultConfig = new WelvirexConfig();
                        // A failed read leaves this half-filled instance behind, so the catch
                        // replaces it with a fresh one before applying defaults.
                        defaultConfig.Deserialize(WelvirexConfig.ConfigFilePath);
                    }

                    catch
                    {
                        defaultConfig = new WelvirexConfig();
                        defaultConfig.MakeDefaultSettings();
                    }
                }
                return defaultConfig;
            }
        }

        internal static string ConfigFilePath
        {
            get
            {
                // The path is based on whichever assembly calls this getter, so a caller from
                // another assembly looks for the file in its own directory.
                string filePath = Assembly.GetCallingAssembly().CodeBase;
                // "file:///C:/..." on Windows, "file:///tmp/..." here: keep the leading '/' of a Unix path.
                filePath = filePath.Substring(Path.DirectorySeparatorChar == '/' ? 7 : 8);
                // Keeps everything up to and including the last slash, so the file name is
                // appended directly.
                string directory = filePath.Substring(0, filePath.LastIndexOf("/", StringComparison.Ordinal) + 1);
                string confiFile = "WelvirexApi.config";

                return directory + confiFile;
            }
        }


        /// <summary>
        /// Not a public read-write property, so XmlSerializer neither saves nor restores it; it
        /// only carries over through Clone.
        /// </summary>
        private IVerificationProvider verificationProvider;
        /// <summary>
        /// Mümkün olduğu takdirde user esnasında kimlik doğrulama yapan handle eden kütüphane için verilen object.
        /// </summary>
        public IVerificationProvider VerificationProvider
        {
            get { return verificationProvider; }
        }

        /// <summary>
        /// Mümkün olduğu takdirde user esnasında kimlik doğrulama yapan handle eden kütüphane için verilen object.
        /// </summary>
        public void SetVerificationProvider(IVerificationProvider verificationProvider)
        {
            this.verificationProvider = verificationProvider;
        }

        /// <summary>
        /// Akıllı kartlara bağlanırken kullanılacak "PKCS11 interface" dll li
        /// e.g. : iidp11#aetpkss1#akisp11#gd45pk11#gcpks11D#gdpk11Dll#gczypk11#gclib#eTPKCS11#bit4ipki#scdpk11#cvkP11#cryP11#P11_ezmd1
        /// </summary>
        public string CardLibs { get; set; }

        /// <summary>
        /// CRL Lerin bulunduğu folder path i
        /// Kullanıcı tarafından set edilir.
        /// Windows sistemlerde genellikle c:\WELVIREX\CrlBase\TKSM\ şeklindedir.
        /// </summary>
        public string CrlBase { get; set; }

        /// <summary>
        /// CRL kontrollerinin sırayla yapılacağı alanlar
        /// </summary>
        public List<CrlCheckOption> CrlCheckOptions { get; set; }

        /// <summary>
        /// Sertifika download için kullanılacak proxy
        /// </summary>
        public string CertProxyName { get; set; }

        /// <summary>
        /// CRL indirirken kullanılacak proxy
        /// </summary>
        public string CrlProxyName { get; set; }

        /// <summary>
        /// CRL indirmek için kullanılacak web servis
        /// </summary>
        public string CrlWebServiceUrl { get; set; }

        /// <summary>
        /// ETSI Qualification eShs de kontrol edilsin mi ?
        /// </summary>
        public bool ETSIQualificationCheck { get; set; }

        /// <summary>
        /// Web servise gönderilen isteklerde kullanılmak üzere verilen lisans dosyasının pathi
        /// </summary>
        public string LicenceFilePath { get; set; }

        /// <summary>
        /// Ocsp sonuçlarının bulunduğu folder path i
        /// Kullanıcı tarafından set edilir.
        /// Windows sistemlerde genellikle  c:\WELVIREX\OcspBase\TKSM\ şeklindedir.
        /// </summary>
        public string OcspBase { get; set; }

        /// <summary>
        /// Ocsp kaynakları nereden alınsın
        /// xml : local olarak default path'da bulunan Ocsp xml lerinden alınır
        /// Service : dışardaki bir ws a gidilerek alınır
        /// </summary>
        public OcspCheckOption OcspCheckOptions { get; set; }

        /// <summary>
        /// Ocsp servisine sorgu gönderilirken kullanılan proxy adı
        /// </summary>
        public string OcspProxyName { get; set; }

        /// <summary>
        /// Verilen proxy bilgileri
        /// </summary>
        public List<Proxy> Proxies { get; set; }

        /// <summary>
        /// Revocation kontorlü için offline çalışma mod
        /// </summary>
        public RevocationCheckTypes RevocationCheck { get; set; }

        /// <summary>
        /// Revocation Point Bilgileri bulunan default folder yolu
        /// Windows sistemlerde buranın pathi : c:\WELVIREX\RevocationPoint\TKSM\ şeklindedir
        /// </summary>
        public string RevocationPoint { get; set; }

        /// <summary>
        /// Root cert lerinin bulunduğu yer
        /// c:/WELVIREX/Rootbase/
        /// </summary>
        public string RootBase { get; set; }

        /// <summary>
        /// Her kaç saniyede bir root cert lerinin tekrar yüklenmesi
        /// </summary>
        public int RootReload { get; set; }

        /// <summary>
        /// Bir imzayla ilgili işlemler yapılırken SigningCertificate attribute
        /// kontorllerinin yapılıp yapılmayacağı,
        /// SigningCertificateV2 desteğinin verilip verilmeyeceği burada belirtilebilir
        /// </summary>
        public bool SigningCertificateReferenceCheck { get; set; }

        /// <summary>
        /// Yapılacak imzalarda otomatik olarak SigningCertificate ya da SigningCertificateV2 atributeleri
        /// eklensin mi? 
        /// Bu properties true olduğunda SigningCertificateReferenceCheck de true ya eşitlenmelidir. 
        /// </summary>
        public bool NonRepudiationCheck { get; set; }

        /// <summary>
        /// Dokument imzalanırken Signing time hangi formatta eklensin.
        /// </summary>
        public SigningTimeLevel SigningTimeLevel { get; set; }

        /// <summary>
        /// Root sertifikalar üzerinde otomatik olarak eklenen sertifikaların seviyesi
        /// </summary>
        public int StoreLevel { get; set; }

        /// <summary>
        /// Timestamp servisine verilen isteklerdeki timestamp'ı almak için kullanılan proxy
        /// </summary>
        public string TimeStampProxyName { get; set; }

        /// <summary>
        /// Timestamp'ın hangi metod üzerinden alınacağı
        /// </summary>
        public TimestampMethod TimestampMethod { get; set; }

        /// <summary>
        /// Timestamp için gidilecek external servisin urlsi
        /// </summary>
        public string CustomTimestampServerUrl { get; set; }

        /// <summary>
        /// TK qualification eShs de kontrol edilsin mi ?
        /// </summary>
        public bool TKQualificationCheck { get; set; }

        /// <summary>
        /// eShs sertifikaları içerisinde CRL Url olmadığı için 
        /// CRL check gerçekleştirilemiyor. 
        /// Bunun çözülebilmesi için eShs sertifikalarını yeniden generate etmek gerekiyor.
        /// Eğer buna imkan yoksa .net üzerinden bir alternatif geliştirilecek. 
        /// Geliştirici ICRLFinder interfacesini implement edecek.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public object CustomCrlFinder { get; set; }

        /// <summary>
        /// State'in operasyonel kullanımında profile ile manuel kullanım arasındaki
        /// Aldığı imzada optional alanların üretilip üretilmeyeceği konusu gerçekleştirilememektedir. 
        /// Bundan dolayı profile leri ayrı bir folderda topladık
        /// </summary>
        public string SignatureProfileFolder { get; set; }

        /// <summary>
        /// Kullanılan default hasher algoritması
        /// </summary>
        public DigestAlgorithmTypes DefaultDigestAlgorithm { get; set; }

        /// <summary>
        /// Buradaki ayar DLL içindeki root sertifikaların kullanıılıp
        /// kullanılmayacağına karar verir.
        /// hide : true
        /// </summary>
        public bool UseDLLStorageForRootCerts { get; set; }

        /// <summary>
        /// Burada verilen ayarlar performans testleri sonucunda belirlenen
        /// değerlere göre belirlenmiştir.
        /// downloadESHSCert : Download eShs Cert 
        /// hide : true
        /// </summary>
        public bool DownloadESHSCert { get; set; }
        /// <summary>
        /// Burada verilen ayarlar performans testleri sonucunda belirlenen
        /// değerlere göre belirlenmiştir.
        /// minimizeLargeXMLFiles : Convert Attached base64 to binary.
        /// hide : true
        /// </summary>
        public bool MinimizeLargeXMLFiles { get; set; }
        /// <summary>
        /// Burada verilen ayarlar performans testleri sonucunda belirlenen
        /// değerlere göre belirlenmiştir.
        /// acceptLaterCRL : Kontrol edilen tarih CRL download edilen tarihten büyükte olsa CRL Lİstesi valid kabul edilir.
        /// hide : true
        /// </summary>
        public bool AcceptLaterCRL { get; set; }

        /// <summary>
        /// Binary Raw root certs kullanıyor ohoo 
        /// hide : true
        /// </summary>
        public bool UseBinaryRawRootCerts { get; set; }

        /// <summary>
        /// Kullanılan default hasher algoritması timestamp için burada kullanılamaktadır.
        /// </summary>
        public DigestAlgorithmTypes DefaultTimeStampDigestAlgorithm { get; set; }

        /// <summary>
        /// Root cert'lerin görunulmez olarak görülmesini sağlar
        /// </summary>
        public List<byte[]> BinaryRawRootCerts { get; set; }

        /// <summary>
        /// TimeStampProxyName e karşılık gelen webproxy
        /// </summary>
        public IWebProxy GetTimeStampProxy()
        {
            return GetProxy(this.TimeStampProxyName);
        }

        /// <summary>
        /// CrlProxyName e karşılık gelen webproxy
        /// </summary>
        public IWebProxy GetCrlProxy()
        {
            return GetProxy(this.CrlProxyName);
        }

        /// <summary>
        /// CertProxyName e karşılık gelen webproxy
        /// </summary>
        public IWebProxy GetCertProxy()
        {
            return GetProxy(this.CertProxyName);
        }

        /// <summary>
        /// OcspProxyName e karşılık gelen webproxy
        /// </summary>
        public IWebProxy GetOcspProxy()
        {
            return GetProxy(this.OcspProxyName);
        }

        /// <summary>
        /// Config'deki web proxylerden 
        /// verilen web proxy nameine karşılık gelen webproxy 
        /// objesine nasıl çevrilebileceği bilgisini
        /// </summary>
        /// <param name="proxyName"></param>
        /// <returns></returns>
        public IWebProxy GetProxy(string proxyName)
        {
            // A null or empty name, or no proxies at all, gives null, meaning no proxy is used.
            if (!string.IsNullOrEmpty(proxyName) && this.Proxies != null && this.Proxies.Count > 0)
            {
                // Names are matched case-sensitively and the first match wins when names repeat.
                foreach (Proxy proxy in this.Proxies)
                {
                    if (proxy.Name == proxyName)
                    {
                        return proxy.CreateWebProxy();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Default config'i serialize edip config dosyasına kaydeder.
        /// </summary>
        public static void SaveDefaultConfig()
        {
            // Saves the shared default instance, which may be the built-in defaults if the file
            // could not be read.
            string xml = ConfigSerializer.Serialize(DefaultConfig);
            System.IO.File.WriteAllText(WelvirexConfig.ConfigFilePath, xml, ConfigSerializer.ISO_8859_9_ENCODING);
        }

        /// <summary>
        /// Kullanıcıların API'yi ilk tanımları sırasında Config.xml dosyasını deserialize etmesine 
        /// gerek kalmadan config nesnesinin ilk oluştuğu anda uygulanabilecek olan default ayarları uygular.
        /// </summary>
        public void MakeDefaultSettings()
        {
            // Library names are separated by '#', in the same format as the CardLibs example.
            this.CardLibs = "iidp11#aetpkss1#akisp11#gclib#eTPKCS11";
            this.CrlBase = @"C:\WELVIREX\CrlBase";
            this.CrlCheckOptions = new List<CrlCheckOption>(new CrlCheckOption[] { CrlCheckOption.Eshs });
            this.CertProxyName = string.Empty;
            this.CrlProxyName = string.Empty;
            this.CrlWebServiceUrl = "http://localhost/crl/crl.asmx";
            this.ETSIQualificationCheck = true;
            this.LicenceFilePath = @"C:\WELVIREX\WelvirexApi.Lic";
            this.OcspBase = @"C:\WELVIREX\OcspBase";
            this.OcspCheckOptions = OcspCheckOption.LocalStoreAndEshs;
            this.OcspProxyName = string.Empty;
            // Null rather than an empty list; GetProxy and clone both treat null as no proxies.
            this.Proxies = null;
            this.RevocationCheck = RevocationCheckTypes.OcspAndCrlCheck;
            this.RevocationPoint = @"C:\WELVIREX\RevocationPoint";
            this.RootBase = @"C:\WELVIREX\RootBase";
            // Counted in seconds, so 3600 is one hour.
            this.RootReload = 3600; //1 hours
            this.SigningCertificateReferenceCheck = true;
            this.NonRepudiationCheck = true;
            this.SigningTimeLevel = Config.SigningTimeLevel.TimeStampSigningTimeAttributeNow;
            this.StoreLevel = 6;
            this.TimeStampProxyName = string.Empty;
            this.TKQualificationCheck = true;
            this.TimestampMethod = Config.TimestampMethod.CertificateAuthority;
            this.CustomTimestampServerUrl = "http://localhost/ts.aspx";
            this.DefaultDigestAlgorithm = DigestAlgorithmTypes.SHA256;
            this.UseDLLStorageForRootCerts = false;
            this.DownloadESHSCert = false;
            this.MinimizeLargeXMLFiles = false;
            this.AcceptLaterCRL = false;
            this.UseBinaryRawRootCerts = false;
            this.BinaryRawRootCerts = null;
            this.DefaultTimeStampDigestAlgorithm = DigestAlgorithmTypes.SHA256;
        }

        /// <summary>
        /// Copies every serialized setting plus CustomCrlFinder; VerificationProvider is left as it
        /// is on the target.
        /// </summary>
        private void clone(WelvirexConfig from, WelvirexConfig to)
        {
            to.CardLibs = from.CardLibs;
            to.CrlBase = from.CrlBase;
            to.CertProxyName = from.CertProxyName;
            to.CrlProxyName = from.CrlProxyName;
            to.CrlWebServiceUrl = from.CrlWebServiceUrl;
            to.ETSIQualificationCheck = from.ETSIQualificationCheck;
            to.LicenceFilePath = from.LicenceFilePath;
            to.OcspBase = from.OcspBase;
            to.OcspCheckOptions = from.OcspCheckOptions;
            to.OcspProxyName = from.OcspProxyName;
            to.RevocationCheck = from.RevocationCheck;
            to.RevocationPoint = from.RevocationPoint;
            to.RootBase = from.RootBase;
            to.RootReload = from.RootReload;
            to.SigningCertificateReferenceCheck = from.SigningCertificateReferenceCheck;
            to.SigningTimeLevel = from.SigningTimeLevel;
            to.StoreLevel = from.StoreLevel;
            to.TimeStampProxyName = from.TimeStampProxyName;
            to.TKQualificationCheck = from.TKQualificationCheck;
            to.DefaultDigestAlgorithm = from.DefaultDigestAlgorithm;
            to.NonRepudiationCheck = from.NonRepudiationCheck;
            to.UseDLLStorageForRootCerts = from.UseDLLStorageForRootCerts;
            to.DownloadESHSCert = from.DownloadESHSCert;
            to.MinimizeLargeXMLFiles = from.MinimizeLargeXMLFiles;
            to.AcceptLaterCRL = from.AcceptLaterCRL;
            // Copied by reference, so both configs share the same finder object.
            to.CustomCrlFinder = from.CustomCrlFinder;
            to.UseBinaryRawRootCerts = from.UseBinaryRawRootCerts;
            // The list object is shared, not copied, so changing its contents affects both
            // configs.
            to.BinaryRawRootCerts = from.BinaryRawRootCerts;
            to.DefaultTimeStampDigestAlgorithm = from.DefaultTimeStampDigestAlgorithm;
            to.TimestampMethod = from.TimestampMethod;
            to.CustomTimestampServerUrl = from.CustomTimestampServerUrl;
            to.SignatureProfileFolder = from.SignatureProfileFolder;

            // Null stays null; otherwise a new list is built so later edits on one config do not
            // reach the other.
            if (from.CrlCheckOptions == null)
            {
                to.CrlCheckOptions = from.CrlCheckOptions;
            }
            else
            {
                to.CrlCheckOptions = new List<CrlCheckOption>();
                foreach (CrlCheckOption crlCheckOption in from.CrlCheckOptions)
                {
                    to.CrlCheckOptions.Add(crlCheckOption);
                }
            }

            if (from.Proxies == null)
            {
                to.Proxies = from.Proxies;
            }
            else
            {
                to.Proxies = new List<Proxy>();
                // Each proxy is cloned so that editing a proxy on one config leaves the other
                // unchanged.
                foreach (Proxy proxy in from.Proxies)
                {
                    to.Proxies.Add(proxy.Clone());
                }
            }
        }

        /// <summary>
        /// config objesini clone eder
        /// </summary>
        /// <returns></returns>
        public WelvirexConfig Clone()
        {
            WelvirexConfig cloned = new WelvirexConfig();
            this.clone(this, cloned);
            // clone has already deep-copied the proxies, so this builds the list a second time
            // with the same result.
            if (this.Proxies != null)
            {
                cloned.Proxies = new List<Proxy>();
                foreach (Proxy proxy in this.Proxies)
                {
                    cloned.Proxies.Add(proxy.Clone());
                }
            }
            if (this.VerificationProvider != null)
            {
                // A new provider of the same type is created through its parameterless
                // constructor; the type must have one, and any state in the original, such as its
                // digest factory, is not carried over.
                cloned.SetVerificationProvider((IVerificationProvider)Activator.CreateInstance(this.VerificationProvider.GetType()));
            }

            return cloned;
        }

        /// <summary>
        /// xml dosyasını deserialize edip mevcut WelvirexConfig'e attribute edilen özelliklerini aktarır.
        /// </summary>
        /// <param name="filePath"></param>
        public void Deserialize(string filePath)
        {
            // The file is read with the same code page used when serializing, keeping characters
            // outside ASCII intact.
            WelvirexConfig from = ConfigSerializer.Deserialize<WelvirexConfig>(System.IO.File.ReadAllText(filePath, ConfigSerializer.ISO_8859_9_ENCODING));
            // Copying into this instance keeps existing references to it valid instead of
            // replacing the object.
            this.clone(from, this);
        }

        /// <summary>
        /// WelvirexConfig üzerine kaydedilen özellikleri serialize edip Config Dosyasına kaydeder.
        /// </summary>
        /// <param name="filePath"></param>
        public void Serialize(string filePath)
        {
            string xml = ConfigSerializer.Serialize(this);
            // Written with the ISO-8859-9 code page that Deserialize reads with.
            System.IO.File.WriteAllText(filePath, xml, ConfigSerializer.ISO_8859_9_ENCODING);
        }

        /// <summary>
        /// var from config'den to confige bilgi kopyalama
        /// </summary>
        /// <param name="from"></param>
        /// <param name="tos"></param>
        public static void CopyConfig(IConfigurable from, IConfigurable[] tos)
        {
            // Each target gets its own clone, so targets do not share settings with each other or
            // with the source.
            foreach (IConfigurable to in tos)
            {
                CopyConfig(from, to);
            }
        }

        /// <summary>
        /// var from config'den to confige bilgi kopyalama
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void CopyConfig(IConfigurable from, IConfigurable to)
        {
            // Throws if either argument or from.Config is null.
            to.Config = from.Config.Clone();
        }
    }
}
