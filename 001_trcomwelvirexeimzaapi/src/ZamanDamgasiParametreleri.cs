using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Zaman damgası oluşturmak için gereken parametreleri tutan sınıftır
	/// </summary>
	public class ZamanDamgasiParametreleri
	{
		/// <summary>
		/// Zaman damgası sunucu adresi
		/// </summary>
		public string SunucuAdresi { get; set; }

		/// <summary>
		/// (Opsiyonel) Kullanıcı adı
		/// </summary>
		/// <remarks>Şu an e-Güven, TÜRKTRUST, TÜBİTAK/UEKAE contracted comodo and E-Tuğra sunucuları bu özelliği desteklememektedir.</remarks>
		public string KullaniciAdi { get; set; }

		/// <summary>
		/// (Opsiyonel) Parola
		/// </summary>
		/// <remarks>Şu an e-Güven, TÜRKTRUST, TÜBİTAK/UEKAE contracted comodo and E-Tuğra sunucuları bu özelliği desteklememektedir.</remarks>
		public string Parola { get; set; }

		/// <summary>
		/// Zaman damgasında kullanılacak özet hesaplama algoritması
		/// </summary>
		public OzetTipi OzetAlgoritmasi { get; set; }

		/// <summary>
		/// Yapılandırma bilgisi
		/// </summary>
		public ApiAyarlari Ayarlar { get; set; }

		/// <summary>
		/// Zaman damgası hizmet sağlayıcısı
		/// </summary>
		public ZamanDamgasiSaglayici ESHS { get; set; }

        /// <summary>
        /// Internal only. ImzaZamanDamgasiEkle sets it to Imza anyway.
        /// </summary>
        internal ZamanDamgasiTipi ZamanDamgasiTipi { get; set; }

		#region Yapılandırıcılar

		/// <summary>
		/// zaman damgası parametreleri için varsayılan bilgileri içinde bulunduran yapılandırıcıyı oluşturur
		/// </summary>
		public ZamanDamgasiParametreleri()
		{
			// These defaults apply unless changed. For KamuSMv2 the digest can still be raised to
			// the default in Ayarlar when a stamp is requested.
			OzetAlgoritmasi = OzetTipi.SHA256;
            ZamanDamgasiTipi = ZamanDamgasiTipi.Imza;
			Ayarlar = ApiAyarlari.VarsayilanAyarlar;
            ESHS = ZamanDamgasiSaglayici.EGuven;
		}

		#endregion
	}
}
