using System;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
    /// İmzalama parametrelerini taşıyan sınıftır.
	/// </summary>    
	/// <example>
    /// <code>
    ///        EImza.ImzalamaParametreleri _parameters = new EImza.ImzalamaParametreleri();
    ///         _parameters.IcerikTanimlayici = Base64Decode(content_identifier);
    ///         _parameters.IcerikIpuclari = new IcerikIpuclari("1.2.840.113549.1.7.1", "Test Hints Description");
    ///         _parameters.IcerikReferansi = new IcerikReferansi("1.2.840.113549.1.7.1", Base64Decode(content_reference_content_identifier), Base64Decode(content_reference_sig_val));
    ///         _parameters.ImzaAmaci = new ImzaAmaci(ImzaAmaciUri.ReceiptUri);
    ///         _parameters.ImzalamaZamani = DateTime.Now;
    ///         _parameters.OzetAlgoritmasi = Api.Araclar.OzetTipi.SHA256;
    ///         _parameters.ImzaciKonumu = new ImzaciKonumu("TR", "STB", new string[] {"Bugday Sokak","Bitki Caddesi","2.Ara Bitis Cikmazi"});
    ///         _parameters.TanimliImzaProfili = new ImzaProfili("http://test/sp", "1.2.840.113549.1.1.5", "ABCD");
    ///
    ///        AkilliKart kart = AkilliKart.DiskSuruculeriniGez()[0].getAkilliKart(0);
    ///        KartParoluGiris.KartParolaIstegi istek = delegate(string mesaj)
    ///        {
    ///            return "12345";
    ///        };
    ///        kart.KartParoluGirisIstegi = istek;
    ///
    ///        //akilli Karttaki ilk sertifikayi al
    ///        Sertifika[] sertifikalar = kart.SertifikalariBul();
    ///        Sertifika sertifika = sertifikalar[0];
    ///        
    ///        VeriImzalamaIslemleri ot = new VeriImzalamaIslemleri(kart, sertifika);
    ///        ImzaliVeri imzaliVeri = ot.ImzaEkle(Base64Decode(base64_data), Api.Araclar.OzetTipi.SHA1, _parameters);
    ///
    ///        EImza.Imza imza = imzaliVeri.Imzalar[0];
    /// </code>
    /// </example>
    /// <seealso cref="VeriImzalamaIslemleri">VeriImzalamaIslemleri Sınıfı</seealso>
    /// <seealso cref="ImzaliVeri">ImzaliVeri Sınıfı</seealso>
	public class ImzalamaParametreleri
	{
        private DateTime imzalamaZamani;
        private OzetTipi ozetAlgoritmasi;
        /// <summary>
        /// DateTime cannot be null, so this flag records whether ImzalamaZamani was ever set. The
        /// flag alone decides whether a signing time attribute is added.
        /// </summary>
        private bool imzalamaZamaniEklenecekMi;
        private ImzaProfili tanimliImzaProfili;
        private ImzaciKonumu imzaciKonumu;
        private ImzaAmaci imzaAmaci;
        private IcerikIpuclari icerikIpuclari;
        private byte[] icerikTanimlayici;
        private IcerikReferansi icerikReferansi;

        #region Constructors
        #region Constructors

		/// <summary>
        /// Yeni bir ImzalamaParametreleri nesnesi oluşturur.
		/// </summary>
        public ImzalamaParametreleri()
        {
            // Defaults are a SHA1 digest and no signing time. All optional attributes start as
            // null, which means they are left out of the signature.
            ozetAlgoritmasi = tr.com.welvirex.eimza.api.araclar.OzetTipi.SHA1;
            imzalamaZamaniEklenecekMi = false;
        }

		#endregion
        #endregion

        /// <summary>
        /// İmzalama zamanyını ayarlar.
        /// </summary>
        public DateTime ImzalamaZamani
        {
            get
            {
                // Reading the time before it is set throws instead of returning default(DateTime).
                // Signing code tests ImzalamaZamaniEklenecekMi first.
                if (!imzalamaZamaniEklenecekMi)
                {
                    throw new Exception("İmzalama zamani belirtilmemiş");
                }

                return imzalamaZamani;
            }
            set
            {
                this.imzalamaZamani = value;
                // Setting any value, even default(DateTime), turns the attribute on. Nothing on
                // this instance turns it off again.
                this.imzalamaZamaniEklenecekMi = true;
            }
        }

        /// <summary>
        /// This is internal so signing code can test the flag without going through the throwing
        /// getter.
        /// </summary>
        internal bool ImzalamaZamaniEklenecekMi
        {
            get
            {
                return imzalamaZamaniEklenecekMi;
            }
        }

        /// <summary>
        /// Kullanılacak özet algoritmasını ayarlar. İhmal edilması halinde SHA1 kullanılır.
        /// </summary>
        /// <seealso cref="Araclar.OzetTipi">OzetTipi Enumarasyonu</seealso>
        public OzetTipi OzetAlgoritmasi
        {
            get
            {
                return ozetAlgoritmasi;
            }
            set
            {
                this.ozetAlgoritmasi = value;
            }
        }

        /// <summary>
        /// İstenen imza profilinin tanımlarını ayarlar. Bu parametre ihmal edilirse imza profili eklenmez.
        /// </summary>
        public ImzaProfili TanimliImzaProfili
        {
            get
            {
                return tanimliImzaProfili;
            }
            set
            {
                this.tanimliImzaProfili = value;
            }
        }

        /// <summary>
        /// İmzacının konum özelliğini ayarlar. Bu parametre ihmal edilirse imzacı konumu eklenmez.
        /// </summary>
        public ImzaciKonumu ImzaciKonumu
        {
            get
            {
                return imzaciKonumu;
            }
            set
            {
                this.imzaciKonumu = value;
            }
        }

        /// <summary>
        /// Atılan imzanın amacını ayarlar. Bu parametre ihmal edilirse imza amacı eklenmez.
        /// </summary>
        public ImzaAmaci ImzaAmaci
        {
            get
            {
                return imzaAmaci;
            }
            set
            {
                this.imzaAmaci = value;
            }
        }

        /// <summary>
        /// İmzalanan içeriğin ipuçlarını ayarlar. Bu parametre ihmal edilirse içerik ipuçları eklenmez.
        /// </summary>
        public IcerikIpuclari IcerikIpuclari
        {
            get
            {
                return icerikIpuclari;
            }
            set
            {
                this.icerikIpuclari = value;
            }
        }

        /// <summary>
        /// İçerik tanımlayıcısını ayarlar. Bu parametre ihmal edilirse içerik tanımlayıcı eklenmez.
        /// </summary>
        public byte[] IcerikTanimlayici
        {
            get
            {
                return icerikTanimlayici;
            }
            set
            {
                // The array reference is stored as given, so changes made to it after assignment
                // are seen by the next signing.
                this.icerikTanimlayici = value;
            }
        }

        /// <summary>
        /// İçerik referanssı ayarlar. Bu parametre ihmal edilirse içerik referans eklenmez.
        /// </summary>
        public IcerikReferansi IcerikReferansi
        {
            get
            {
                return icerikReferansi;
            }
            set
            {
                this.icerikReferansi = value;
            }
        }

    }
}
