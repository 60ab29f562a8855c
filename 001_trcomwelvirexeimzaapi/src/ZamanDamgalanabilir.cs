/*
 * Base type for signed objects that can embed a timestamp: each subclass implements
 * ZamanDamgasiEkle and builds its handler through createTsHandler, which turns timestamp
 * parameters into a configured TsHandler.
 */
using ZalneRio;
using tr.com.welvirex.eimza.api.araclar;
using CalvoTec.TimeStamping;
using CalvoTec.TimeStamping.Kamusm;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Zaman damgası gömülebilir nesneleri temsil eden soyut bir sınıftır. eimza-net-api kapsamında bulunan imzalı veri sınılarının bu sınıftan türemesi beklenir.
	/// </summary>
	public abstract class ZamanDamgalanabilir : Dogrulanabilir
	{
		/// <summary>
		/// Bu imzalı verinin bulunduğu CMS/PKCS#7 yapısına zaman damgası ekler.
		/// </summary>
		/// <param name="parametreler"><see cref="ZamanDamgasiParametreleri"/> zaman damgası parametreleri</param>
		internal abstract void ZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler);

        protected internal TsHandler createTsHandler(ZamanDamgasiParametreleri parametreler)
		{
			// Server address, credentials and configuration go into one request sender shared by
			// whichever handler is chosen below.
			TimeStampRequestSender trs = new TimeStampRequestSender();
            trs.Config = parametreler.Ayarlar.Config;
			trs.Url = parametreler.SunucuAdresi;
			trs.UserName = parametreler.KullaniciAdi;
			trs.Password = parametreler.Parola;

			TsHandler tsHandler = null;
            // ESHS mode picks a handler by provider; any other mode uses the Welvirex handler.
            if (parametreler.Ayarlar.ZamandamgasiYontemi == ZamandamgasiYontemi.ESHS)
			{
				if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSM)
				{
					tsHandler = new KamuSMTsHandler(trs);
				}
				else if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSMv2)
				{
                    try
                    {
                        // For KamuSMv2 the caller's digest is raised to the configured default
                        // when that default is greater, changing parametreler itself; an exception
                        // here leaves the digest unchanged.
                        if (parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi > parametreler.OzetAlgoritmasi)
                            parametreler.OzetAlgoritmasi = parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi;
                    }
                    catch { }

                    tsHandler = new CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler(trs);
				}
				else
				{
					// Only the Diger provider forces authorization on the generic handler.
					if (parametreler.ESHS == ZamanDamgasiSaglayici.Diger)
						trs.RequireAuthorization = true;

					tsHandler = new TsHandler(trs);
				}
			}
			else
			{
				tsHandler = new CalvoTec.TimeStamping.WelvirexTsHandler(trs);
			}

			// The digestor is built from the final OzetAlgoritmasi, after any KamuSMv2 adjustment.
			tsHandler.Digestor = Ozet.CreateDigestor(parametreler.OzetAlgoritmasi);
			return tsHandler;
		}
	}
}
