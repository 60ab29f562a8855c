using ZalneRio;
using CalvoTec.TimeStamp;
using CalvoTec.TimeStamping;
using ZalveRia;
using CalvoTec.Archive;
using tr.com.welvirex.eimza.api.araclar;
using TSSKamusm = CalvoTec.TimeStamping.Kamusm.KamuSMTsHandler;
using TSSKamusmv2 = CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Zaman damgalama ve damga doğrulama metotlarını kulanmak için kullanılan sınıftır.
	/// </summary>
	public static class ZamanDamgaci
	{
		/// <summary>
		/// Nesneyi zaman damgasıyla birlikte imzalar.
		/// </summary>
		/// <param name="nesne">Zaman damgasıyla birlikte imzalanacak nesne. E-imza API kapsamında imzalanmış imzalı veri nesneleri kabul edilebilir</param>
		/// <param name="parametreler">Zaman damgasını oluşturmak ve imza atmak için gereken parametreler</param>
		public static void ImzaZamanDamgasiEkle(ZamanDamgalanabilir nesne, ZamanDamgasiParametreleri parametreler)
		{
			// Always overrides the caller's type with Imza before stamping.
			parametreler.ZamanDamgasiTipi = ZamanDamgasiTipi.Imza;
			nesne.ZamanDamgasiEkle(parametreler);
		}

		/// <summary>
		/// Belirtilen veri için zaman damgası oluşturur.
		/// </summary>
		/// <param name="veri">Zaman damgasıyla imzalanacak veri</param>
		/// <param name="parametreler"><see cref="ZamanDamgasiParametreleri"/> zaman damgasına gerekli parametreler.</param>
		/// <returns><see cref="ZamanDamgasiSonucu"/> zaman damgasının oluşturulmasının sonucu ve zaman damgası bilgileri</returns>
		public static ZamanDamgasiSonucu ZamanDamgasiEkle(byte[] veri, ZamanDamgasiParametreleri parametreler)
		{
			Lisans.LisansKontroluYap(LisansTipi.ZamanDamgasi2); // lisans doğrulaması
			TimeStampRequestSender trs = new TimeStampRequestSender();
			trs.Config = parametreler.Ayarlar.Config;
			trs.Url = parametreler.SunucuAdresi;
			trs.UserName = parametreler.KullaniciAdi;
			trs.Password = parametreler.Parola;

			TsHandler tsHandler = null;

			// The handler is chosen by method and provider. Only the Diger provider sends
			// credentials with RequireAuthorization.
			if (parametreler.Ayarlar.ZamandamgasiYontemi == ZamandamgasiYontemi.ESHS)
			{
				if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSM)
					tsHandler = new TSSKamusm(trs);
				else if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSMv2)
				{
                    try
                    {
                        // This raises the digest to the configured default when the default ranks
                        // higher in OzetTipi's order. It writes into the caller's parameters, so
                        // later calls keep the raised value.
                        if (parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi > parametreler.OzetAlgoritmasi)
                            parametreler.OzetAlgoritmasi = parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi;
                    }
                    catch { }

                    tsHandler = new TSSKamusmv2(trs);
				}
				else
				{
					if (parametreler.ESHS == ZamanDamgasiSaglayici.Diger)
						trs.RequireAuthorization = true;

					tsHandler = new TsHandler(trs);
				}
			}
			else
			{
				tsHandler = new WelvirexTsHandler(trs);
			}
			
			// The handler and the stamper share one digester, so the request imprint and the
			// digest agree.
			IDigest digester = Ozet.CreateDigestor(parametreler.OzetAlgoritmasi);
			tsHandler.Digestor = digester;

			TimeStamper stamper = new TimeStamper(tsHandler, digester);

			TimeStampResult tsResult = stamper.GetTimeStampValue(veri);

			ZamanDamgasiSonucu zds = new ZamanDamgasiSonucu();
			zds.Sonuc = new KontrolBilgisi(tsResult.Result);

			// A token is built only on success. Otherwise ZamanDamgasi stays null and callers must
			// check Sonuc first.
			if (zds.Sonuc.GecerlilikTipi == GecerlilikTipi.GECERLI)
			{
				zds.ZamanDamgasi = new ZamanDamgasi(TimeStampValues.Create(tsResult.Data, veri));
			}

			return zds;
		}

		/// <summary>
		/// Bilinen bir veri için oluşturulmuş zaman damgası imzasını doğrular
		/// </summary>
		/// <param name="orjinalVeri">Doğrulanacak veri</param>
		/// <param name="zamanDamgaliVeri">Zaman damgalı veri, <see cref="ZamanDamgasiEkle(byte[], ZamanDamgasiParametreleri)"/> metodu sonucu döndürülen zaman damgalı veri</param>
		public static ZamanDamgasiSonucu ZamanDamgasiImzasiniDogrula(byte[] orjinalVeri, byte[] zamanDamgaliVeri)
		{
			Lisans.LisansKontroluYap(LisansTipi.ZamanDamgasi2); // lisans doğrulaması
			// Verification always uses the default settings' provider, not any caller settings.
			TimeStampResult sonuc =	TimeStamper.VerifyTimeStamp(orjinalVeri, zamanDamgaliVeri, ApiAyarlari.VarsayilanAyarlar.Config.VerificationProvider);
			ZamanDamgasiSonucu zdSonucu = new ZamanDamgasiSonucu();
			zdSonucu.Sonuc = new KontrolBilgisi(sonuc.Result);
			// The token is parsed even when verification fails, so ZamanDamgasi is set in both
			// cases.
			zdSonucu.ZamanDamgasi = new ZamanDamgasi(TimeStampValues.Create(zamanDamgaliVeri, orjinalVeri));
			return zdSonucu;
		}
	}
}
