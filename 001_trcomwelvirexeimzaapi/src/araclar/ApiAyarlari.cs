/*
 * ApiAyarlari exposes the settings of a WelvirexConfig under Turkish property names. Each property
 * forwards its getter and setter to the matching Config member, casting between this API's enums
 * and the config's enums where the types differ. A lazily created static instance serves as
 * VarsayilanAyarlar. Instances without a config of their own act on WelvirexConfig.DefaultConfig,
 * so Kopyala is the way to get independent settings. The proxy methods read and edit
 * Config.Proxies, wrapping each Proxy in a VekilSunucu, and those edits stay in memory until
 * VarsayilanAyarlariKaydet saves the default config.
 */
using System;
using System.Collections.Generic;
using ZalneRio.Config;
using CalvoTec.Validation.Crl.Find;
using ZalveRia;

namespace tr.com.welvirex.eimza.api.araclar
{
    /// <summary>
    /// Api ayarlarını düzenlemenizi sağlayan sınıftır.
    /// </summary>
    /// <remarks>
    /// Önemli ayarlar buradaki parametreler üzerinde değiştirilebilir.
    /// Varsayılan değerler ile doldurulmuş ApiAyarlari sınıfından bir obje oluşturmak için
    /// VarsayilanAyarlar property'si kullanılabilir.
    /// </remarks>
    public class ApiAyarlari
    {
        /// <summary>
        /// Holds the one instance handed out by VarsayilanAyarlar; it is created on the first read
        /// and reused afterwards.
        /// </summary>
        static ApiAyarlari ayarlar;

        /// <summary>
        /// Stays null unless assigned through the internal Config setter; within this class only
        /// Kopyala assigns it.
        /// </summary>
        WelvirexConfig config;

        public static ApiAyarlari VarsayilanAyarlar
        {
            get
            {                
                // On the first read the constructor runs with no own config, so the default
                // instance is just a view onto WelvirexConfig.DefaultConfig and installs a
                // VerificationProvider there.
                if (ayarlar == null)
                {
                    ayarlar = new ApiAyarlari();
                }
                return ayarlar;
            }
        }

        internal WelvirexConfig Config
        {
            get
            {
                // With no config of its own, the instance reads and writes
                // WelvirexConfig.DefaultConfig, so every ApiAyarlari built with the public constructor
                // shares and changes the same settings as VarsayilanAyarlar.
                if (config == null)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                return config;
            }
            set
            {
                config = value;
            }
        }

        public String LisansDosyasi
        {
            get { return Config.LicenceFilePath; }
            set { Config.LicenceFilePath = value; }
        }

        /// <summary>
        /// No range check happens here; the int goes to Config.RootReload unchanged, and the same
        /// holds for IptalVerisiKayitSeviyesi.
        /// </summary>
        public int KokSertifikaYuklemeAraligi
        {
            get
            {
                return Config.RootReload;
            }
            set
            {
                Config.RootReload = value;
            }
        }

        public String KokSertifikaDeposu
        {
            get
            {
                return Config.RootBase;
            }
            set
            {
                Config.RootBase = value;
            }
        }

        public String SilDeposu
        {
            get
            {
                return Config.CrlBase;
            }
            set
            {
                Config.CrlBase = value;
            }
        }

        public String SilWebServisAdresi
        {
            get
            {
                return Config.CrlWebServiceUrl;
            }
            set
            {
                Config.CrlWebServiceUrl = value;
            }
        }

        public String OcspDeposu
        {
            get
            {
                return Config.OcspBase;
            }
            set
            {
                Config.OcspBase = value;
            }
        }

        public String IptalNoktalariDeposu
        {
            get
            {
                return Config.RevocationPoint;
            }
            set
            {
                Config.RevocationPoint = value;
            }
        }

        public bool TKNitelikliIbaresiKontroluYapilsinMi
        {
            get
            {
                return Config.TKQualificationCheck;
            }
            set
            {
                Config.TKQualificationCheck = value;
            }
        }

        public bool ETSINitelikliIbaresiKontroluYapilsinMi
        {
            get
            {
                return Config.ETSIQualificationCheck;
            }
            set
            {
                Config.ETSIQualificationCheck = value;
            }
        }

        public bool InkarEdilemezlikKontroluYapilsinMi
        {
            get
            {
                return Config.NonRepudiationCheck;
            }
            set
            {
                Config.NonRepudiationCheck = value;
            }
        }

        public bool ImzaciSertifikasiReferansiKontroluYapilsinMi
        {
            get
            {
                return Config.SigningCertificateReferenceCheck;
            }
            set
            {
                Config.SigningCertificateReferenceCheck = value;
            }
        }

        public String SilVekilSunucusuAdi
        {
            get
            {
                return Config.CrlProxyName;
            }
            set
            {
                Config.CrlProxyName = value;
            }
        }

        public String SertifikaVekilSunucusuAdi
        {
            get
            {
                return Config.CertProxyName;
            }
            set
            {
                Config.CertProxyName = value;
            }
        }

        public String OcspVekilSunucusuAdi
        {
            get
            {
                return Config.OcspProxyName;
            }
            set
            {
                Config.OcspProxyName = value;
            }
        }

        public String ZamanDamgasiVekilSunucusuAdi
        {
            get
            {
                return Config.TimeStampProxyName;
            }
            set
            {
                Config.TimeStampProxyName = value;
            }
        }

        public int IptalVerisiKayitSeviyesi
        {
            get
            {
                return Config.StoreLevel;
            }
            set
            {
                Config.StoreLevel = value;
            }
        }

        public ImzalamaZamaniTipi ImzalamaZamaniTipi
        {
            get
            {
                // The casts between the two enum types carry the numeric value across, so the
                // members must line up value for value. A number with no matching member still
                // casts without error and yields an unnamed enum value rather than an exception.
                return (ImzalamaZamaniTipi)Config.SigningTimeLevel;
            }
            set
            {
                Config.SigningTimeLevel = (SigningTimeLevel)value;
            }
        }

        public IptalKontrolYontemi IptalKontrolYontemi
        {
            get
            {
                // Same numeric cast as above between IptalKontrolYontemi and RevocationCheckTypes,
                // in both directions.
                return (IptalKontrolYontemi)Config.RevocationCheck;
            }
            set
            {
                Config.RevocationCheck = (RevocationCheckTypes)value;
            }
        }

        public OzetTipi VarsayilanOzetTipi
        {
            get
            {
                // OzetTipi is cast to and from DigestAlgorithmTypes by numeric value, here and in
                // VarsayilanZamanDamgasiOzetTipi below.
                return (OzetTipi)Config.DefaultDigestAlgorithm;
            }
            set
            {
                Config.DefaultDigestAlgorithm = (DigestAlgorithmTypes)value;
            }
        }

        public OzetTipi VarsayilanZamanDamgasiOzetTipi
        {
            get
            {
                return (OzetTipi)Config.DefaultTimeStampDigestAlgorithm;
            }
            set
            {
                Config.DefaultTimeStampDigestAlgorithm = (DigestAlgorithmTypes)value;
            }
        }

        public List<SilIptalKontrolTipi> SilKontrolTipi
        {
            get
            {
                // The getter builds a fresh list on every read, so calling Add or Remove on the
                // returned list leaves Config untouched. To change the options, read the list,
                // edit it, and assign it back through the setter.
                List<SilIptalKontrolTipi> list = new List<SilIptalKontrolTipi>();
                // If Config.CrlCheckOptions is null, the foreach throws NullReferenceException
                // instead of returning an empty list.
                foreach (CrlCheckOption o in Config.CrlCheckOptions)
                {
                    list.Add((SilIptalKontrolTipi)o);
                }
                return list;
            }
            set
            {
                List<CrlCheckOption> list = new List<CrlCheckOption>();
                // A null value throws NullReferenceException here before Config is touched, while
                // an empty list clears all CRL check options.
                foreach (SilIptalKontrolTipi o in value)
                {
                    list.Add((CrlCheckOption)o);
                }
                // Assigns a new list that replaces the previous options as a whole; entries are
                // not merged.
                Config.CrlCheckOptions = list;
            }
        }

        public OcspIptalKontrolTipi OcspKontrolTipi
        {
            get
            {
                // A single OcspCheckOption is mapped by numeric cast, unlike the CRL options,
                // which are a list.
                return (OcspIptalKontrolTipi)Config.OcspCheckOptions;
            }
            set
            {
                Config.OcspCheckOptions = (OcspCheckOption)value;
            }
        }

        public ZamandamgasiYontemi ZamandamgasiYontemi
        {
            get
            {
                // TimestampMethod is mapped by numeric cast; ZamandamgasiOzelSunucuAdresi below is
                // a separate string setting.
                return (ZamandamgasiYontemi)Config.TimestampMethod;
            }
            set
            {
                Config.TimestampMethod = (TimestampMethod)value;
            }
        }

        public String ZamandamgasiOzelSunucuAdresi
        {
            get
            {
                return Config.CustomTimestampServerUrl;
            }
            set
            {
                Config.CustomTimestampServerUrl = value;
            }
        }

        public String KartKutuphaneleri
        {
            get
            {
                return Config.CardLibs;
            }
            set
            {
                Config.CardLibs = value;
            }
        }

        public CustomCrlFinderBase OzelSilBulucu
        {
            get
            {
                // The "as" cast means that a finder stored in Config whose type does not derive
                // from CustomCrlFinderBase reads back as null, even though one is set.
                return Config.CustomCrlFinder as CustomCrlFinderBase;
            }
            set
            {
                Config.CustomCrlFinder = value;
            }
        }

        public String ImzaProfilleriDizini
        {
            get
            {
                return Config.SignatureProfileFolder;
            }
            set
            {
                Config.SignatureProfileFolder = value;
            }
        }

        public bool KokSertifikalariDLLdenAl
        {
            get
            {
                return Config.UseDLLStorageForRootCerts;
            }
            set
            {
                Config.UseDLLStorageForRootCerts = value;
            }
        }

        public bool KokSertifikalariBinaryAl
        {
            get
            {
                return Config.UseBinaryRawRootCerts;
            }
            set
            {
                Config.UseBinaryRawRootCerts = value;
            }
        }

        public List<byte[]> KokSertifikalariBinaryListesi
        {
            get
            {
                return Config.BinaryRawRootCerts;
            }
            set
            {
                Config.BinaryRawRootCerts = value;
            }
        }

        public bool ESHSSertifikasiniIndir
        {
            get
            {
                return Config.DownloadESHSCert;
            }
            set
            {
                Config.DownloadESHSCert = value;
            }
        }

        public bool BuyukXMLDosyalariniKucult
        {
            get
            {
                return Config.MinimizeLargeXMLFiles;
            }
            set
            {
                Config.MinimizeLargeXMLFiles = value;
            }
        }

        public bool IleriTarihliSILDosyasiniKabulEt
        {
            get 
            {
                return Config.AcceptLaterCRL;
            }
            set
            {
                Config.AcceptLaterCRL = value;
            }
        }
        /// <summary>
        /// Api ayarları için bir instance oluşturulabilir.
        /// Varsayılan ayarların doldurulması istenirse VarsayilanAyarlar kullanılmalıdır.
        /// </summary>
        public ApiAyarlari()
        {
            // With no own config yet, this call goes to DefaultConfig, so every new ApiAyarlari
            // replaces the provider that all non-copied instances share.
            Config.SetVerificationProvider( new VerificationProvider() );
        }
        /// <summary>
        /// Ayarları varsayılan değerlere dödürür.
        /// </summary>
        public void VarsayilanAyarlariYap()
        {
            // On an instance without its own config, this resets the shared DefaultConfig and so
            // changes what every such instance reads.
            Config.MakeDefaultSettings();
            // The provider is installed after the reset, so it is in place whatever
            // MakeDefaultSettings leaves behind.
            Config.SetVerificationProvider(new VerificationProvider());
        }

        /// <summary>
        /// Api ayarlarları için kopya oluşturur.
        /// </summary>
        /// <returns>Kopyalanmış ApiAyarları objesi</returns>
        public ApiAyarlari Kopyala()
        {
            // The constructor first installs a new VerificationProvider on Config, which at that
            // point is still the shared WelvirexConfig.DefaultConfig; only afterwards does the clone
            // get its own copy, so the replacement also lands on the shared default.
            ApiAyarlari clone = new ApiAyarlari();
            // From here on every property of the copy reads and writes its own cloned WelvirexConfig,
            // so changes to the copy leave this instance untouched.
            clone.Config = Config.Clone();             
            return clone;
        }

        /// <summary>
        /// Konfigurasyonda tanımlanmış VekilSunucu objelerinin listesini döndürür.
        /// </summary>
        /// <returns>VekilSunucu listesi</returns>
        public List<VekilSunucu> VekilSunuculariAl()
        {            
            // Both a missing list and an empty list give null rather than an empty list, so
            // callers must check for null before iterating.
            if (Config.Proxies == null || Config.Proxies.Count == 0)
            {
                return null;
            }
            // Each call wraps the stored Proxy entries in new VekilSunucu objects.
            List<VekilSunucu> dlg = new List<VekilSunucu>();
            foreach (Proxy server in Config.Proxies)
            {
                dlg.Add(new VekilSunucu(server));
            }
            return dlg;
        }

        /// <summary>
        /// Konfigurasyonda verilen isimle tanımlanmış VekilSunucu objesini döndürür.
        /// </summary>
        /// <param name="sunucuAdi">Getirilecek vekil sunucunun adı</param>
        /// <returns>VekilSunucu objesi. Eğer bu konfigurasyonda bu isimde bir sunucu yoksa null döner</returns>
        public VekilSunucu VekilSunucuAl(String sunucuAdi)
        {
            // Only a null list is caught up front; an empty list runs zero iterations and reaches
            // the final return null.
            if (Config.Proxies == null)
            {
                return null;
            }
            for (int i = 0; i < Config.Proxies.Count; i++)
            {
                // String == is an ordinal, case-sensitive comparison, so a name that differs only
                // in case is not found. The first match wins, and a new wrapper is returned each
                // time.
                if (Config.Proxies[i].Name == sunucuAdi)
                {
                    return new VekilSunucu(Config.Proxies[i]);
                }
            }
            return null;
        }

        /// <summary>
        /// Konfigurasyona vekil sunucu ekler.
        /// </summary>
        /// <remarks>
        /// Bu metot ile eklenen sunucular kalıcı olarak kaydedilmez.
        /// Vekil sunucuyu konfigurasyona kalıcı olarak kaydetmek için VarsayilanAyarlariKaydet metodu kullanılmalıdır.
        /// </remarks>
        /// <param name="sunucu">Eklenecek sunucu objesi</param>
        public void VekilSunucuEkle(VekilSunucu sunucu)
        {
            // The list is created on the first add, so later lookups and removals see a non-null
            // list.
            if (Config.Proxies == null)
            {
                Config.Proxies = new List<Proxy>();
            }
            // A duplicate name, by the same ordinal, case-sensitive rule, throws a plain Exception
            // whose message ends with the name, and nothing is added. A null sunucu throws
            // NullReferenceException, either here or at CreateProxy when the list is empty.
            for (int i = 0; i < Config.Proxies.Count; i++)
            {                
                if (Config.Proxies[i].Name == sunucu.Ad)
                {
                    throw new Exception("Bu isimde bir sunucu konfigurasyon dosyasında mevcut: " + sunucu.Ad);
                }
            }
            // The stored entry is the Proxy built by CreateProxy, not the VekilSunucu passed in.
            Config.Proxies.Add(sunucu.CreateProxy());
        }

        /// <summary>
        /// Konfigurasyondan sunucu çıkarır.
        /// </summary>
        /// <remarks>
        /// Bu metot ile çıkarılan sunucular kalıcı olarak kaydedilmez.
        /// Vekil sunucuyu konfigurasyona kalıcı olarak kaydetmek için VarsayilanAyarlariKaydet metodu kullanılmalıdır.
        /// </remarks>
        /// <param name="sunucuAdi">Çıkarılacak sunucunun adı</param>        
        public void VekilSunucuCikar(String sunucuAdi)
        {
            // Removing from a missing or empty list is a silent no-op, and so is a name that is
            // not present.
            if (Config.Proxies == null || Config.Proxies.Count == 0)
            {
                return;
            }
            for (int i = 0; i < Config.Proxies.Count; i++)
            {
                if (Config.Proxies[i].Name == sunucuAdi)
                {
                    // The i-- makes the loop check again the entry that slid into index i, so
                    // every entry with that name is removed. Example: for [A, B, B, C] and name B,
                    // i=1 removes the first B and steps back to 0, then i becomes 1 again and
                    // removes the second B, and at i=1 C is kept, leaving [A, C].
                    Config.Proxies.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// On the fly degisiklikleri varsayilan ayarlara kaydeder.
        /// </summary>
        public static void VarsayilanAyarlariKaydet()
        {
            // Saves WelvirexConfig's default configuration, which is the one shared by instances
            // without their own config; changes made on a copy from Kopyala are not part of it.
            WelvirexConfig.SaveDefaultConfig();
        }
    }
}
