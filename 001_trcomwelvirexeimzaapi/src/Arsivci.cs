using System;
using ZalneRio;
using CalvoTec.Archive;

namespace tr.com.welvirex.eimza.api
{
	/**
	 * Arşivleme işlemleri burada tutulur.
	 */
	public static class Arsivci
	{
		/// <summary>
		/// Runs once before first use: an archiving license failure makes every member of the class
		/// unusable.
		/// </summary>
		static Arsivci() {
			Lisans.LisansKontroluYap (LisansTipi.Arsivleme);
			// The shared archive manager takes the default settings, so later changes to other
			// settings objects do not reach it.
			ArchiveManager.DefaultInstance.Config = araclar.ApiAyarlari.VarsayilanAyarlar.Config;
		}

		/**
		 * Verilen imzaya ilişkin mevcut zaman damgalarının tamamını getirir.
		 */
		public static ZamanDamgasi[] TumZamanDamgalariniGetir (Imza imza) {
			return imza.ZamanDamgalari;	
		}

		/**
		 * Verilen imzaya ilişkin mevcut zaman damgalarının en son olanını getirir.
		 */
		public static ZamanDamgasi SonZamanDamgasiniGetir (Imza imza) {
			ZamanDamgasi[] zamanDamgalari = imza.ZamanDamgalari;
			if (zamanDamgalari == null) {
				return null;
			} else if(zamanDamgalari.Length == 1) {
				return zamanDamgalari[0];
			}

			ZamanDamgasi sonZD = zamanDamgalari [0];
			for (int i = 1, IMAX=zamanDamgalari.Length; i < IMAX; ++i) {
				// Strictly later dates replace the current one, so on equal dates the earliest
				// listed stamp is kept.
				if (sonZD.Tarih.CompareTo (zamanDamgalari [i].Tarih) < 0) {
					sonZD = zamanDamgalari [i];
				}
			}
			return sonZD;
		}

		/**
		 * Referanslar zaman damgalarının getirir.
		 */
		public static ZamanDamgasi[] ReferanslarZamanDamgalariniGetir(Imza imza) {
			return imza.ReferanslarZamanDamgalari;
		}

		/**
		 * İmza ve referanslar zaman damgalarının getirir.
		 */
		public static ZamanDamgasi[] ImzaVeReferanslarZamanDamgalariniGetir(Imza imza) {
			return imza.ImzaVeReferanslarZamanDamgalari;
		}

		/**
		 * Arşiv zaman damgalarının getirir.
		 */
		public static ZamanDamgasi[] ArsivZamanDamgalariniGetir(Imza imza) {
			return imza.ArsivZamanDamgalari;
		}

		/**
		 * Verilen nesneye referanslar üzerine zaman damgası ekler.
		 */
		public static void ReferanslarZamanDamgasiEkle (Arsivlenebilir nesne, ZamanDamgasiParametreleri parametreler) {
			nesne.ReferanslarZamanDamgasiEkle (parametreler);
		}

		/**
		 * Verilen nesneye imza ve referanslar üzerine zaman damgası ekler.
		 */
		public static void ImzaVeReferanslarZamanDamgasiEkle (Arsivlenebilir nesne, ZamanDamgasiParametreleri parametreler) {
			nesne.ImzaVeReferanslarZamanDamgasiEkle (parametreler);
		}

		/**
		 * Verilen nesneye arşiv zaman damgası ekler.
		 */
		public static void ArsivZamanDamgasiEkle (Arsivlenebilir nesne, ZamanDamgasiParametreleri parametreler) {
			Lisans.LisansKontroluYap (LisansTipi.Arsivleme);

			if (nesne is ImzaliVeri) {
				foreach (Imza imza in (nesne as ImzaliVeri).Imzalar) {
					// Validation data is added on each signature's latest time stamp before the
					// archive stamp covers it, so the stamp seals that data.
					ArsivReferansVeDegerleriniEkle (SonZamanDamgasiniGetir (imza), DateTime.Now);
				}
			} else if (nesne is Imza) {
				ArsivReferansVeDegerleriniEkle (SonZamanDamgasiniGetir (nesne as Imza), DateTime.Now);
			} else {
				// Only signed data and single signatures are accepted here; any other archivable
				// object is rejected.
				throw new Exception ("Yalnızca ImzaliVeri ve Imza türlerine Arsiv Zaman Damgası Eklenir.");
			}

			// Runs only after every signature's time stamp has its references and values.
			nesne.ArsivZamanDamgasiEkle (parametreler);
		}

		/**
		 * Verilen nesneye arşiv referansları ekler.
		 */
		public static void ArsivReferanslariniEkle(Arsivlenebilir nesne) {
			nesne.ArsivReferanslariniEkle ();
		}

		/**
		 * Verilen nesneye arşiv değerleri ekler.
		 */
		public static void ArsivDegerleriniEkle(Arsivlenebilir nesne) {
			nesne.ArsivDegerleriniEkle ();
		}

		/**
		 * Verilen nesneye arşiv referansları ve değerleri ekler.
		 */
		public static void ArsivReferansVeDegerleriniEkle (Arsivlenebilir nesne, DateTime kontrolZamani) {
			nesne.ArsivReferansVeDegerleriniEkle (kontrolZamani);
		}

		/**
		 * Verilen verinin mevcut imzalarını ESA tipine yükseltir.
		 */
		public static void Arsivle(ImzaliVeri imzaliVeri, ZamanDamgasiParametreleri parametreler) {
			foreach (Imza imza in imzaliVeri.Imzalar) {
				Arsivle(imza, parametreler, ImzaTipi.ESA);
			}
		}

		/**
		 * Verilen imzanın mevcut imza seviyesini, verilen imza seviyesine yükseltir.
		 */
		public static void Arsivle (Imza imza, ZamanDamgasiParametreleri parametreler, ImzaTipi seviye) {
			Lisans.LisansKontroluYap (LisansTipi.Arsivleme);

			// The level is raised one step at a time, and each step checks whether the target has
			// been reached.
			if (imza.Tip == ImzaTipi.TANIMSIZ) {
				throw new Exception ("Bilinmeyen imza tipi");
			} else if (imza.Tip == seviye) {
				return;
			}

			if (imza.Tip == ImzaTipi.BES) {
				// Moves BES to EST by adding the signature time stamp.
				ZamanDamgaci.ImzaZamanDamgasiEkle(imza, parametreler);
			}

			if (imza.Tip == seviye) {
				return;
			}

			if (imza.Tip == ImzaTipi.EST) {
				// For ESC only the references are added; other targets add references and values,
				// checked at the signing time.
				if (seviye != ImzaTipi.ESC) {
					ArsivReferansVeDegerleriniEkle (imza, imza.ImzalamaZamani);
				} else {
					ArsivReferanslariniEkle (imza);
				}
			}

			if (imza.Tip == seviye) {
				return;
			}

			if (imza.Tip == ImzaTipi.ESC) {
				ArsivDegerleriniEkle (imza);
			}

			if (imza.Tip == seviye) {
				return;
			}

			if (imza.Tip == ImzaTipi.ESXLONG) {
				// The latest time stamp must itself carry validation data before the reference
				// stamps are added on top.
				ZamanDamgasi sonZD = SonZamanDamgasiniGetir (imza);
				if (sonZD == null) {
					throw new Exception ("İmza Referans Zaman Damgasından Once Imza Zaman Damgası Atılmamış.");
				}
				ArsivReferansVeDegerleriniEkle (sonZD, DateTime.Now);
				if (seviye == ImzaTipi.ESXLONGTYPE1 || seviye == ImzaTipi.ESA) {
					ImzaVeReferanslarZamanDamgasiEkle (imza, parametreler);
				} else if (seviye == ImzaTipi.ESXLONGTYPE2) {
					ReferanslarZamanDamgasiEkle (imza, parametreler);
				}
			}

			// Type1 and Type2 targets end after their reference stamps; only ESA continues.
			if (seviye == ImzaTipi.ESXLONG || seviye == ImzaTipi.ESXLONGTYPE1 || seviye == ImzaTipi.ESXLONGTYPE2) {
				return;
			}

			// Same ordering as ArsivZamanDamgasiEkle: validate the latest stamp, then add the
			// archive stamp.
			ArsivReferansVeDegerleriniEkle (SonZamanDamgasiniGetir (imza), DateTime.Now);
			ArsivZamanDamgasiEkle (imza, parametreler);
		}

		/**
		 * Verinin içindeki EST tipindeki imzaların formatlarını ESXL tipine çevirir.
		 */
		public static void Hazirla(ImzaliVeri iv) {
			foreach (Imza imza in iv.Imzalar) {
				Hazirla (imza);
			}
		}

		/**
		 * Verilen imzanın formatını ESXL tipine çevirir.
		 */
		public static void Hazirla(Imza imza) {
			// Only EST signatures are accepted; any other type throws instead of being skipped.
			if (imza.Tip != ImzaTipi.EST) {
				throw new Exception ("Arsivci.Hazirla metodu sadece EST tipindeki imzalar için çağrılabilir!");
			}

			ArchiveHelper helper = new ArchiveHelper ();
			helper.Config = araclar.ApiAyarlari.VarsayilanAyarlar.Config;
			helper.EST2ESXL (imza.SignatureInfo);
		}

		/**
		 * Verilen arşiv zaman damgasının formatını ESXL tipine çevirir.
		 */
		public static void Hazirla(ZamanDamgasi zd) {
			if (zd.TimeStampValues.TimeStamp.Type != CalvoTec.TimeStamp.TimeStampType.Archive) {
				throw new Exception ("Arsivci.Hazirla metodu sadece arşiv zamandamgaları için çağrılabilir!");
			}
			ArchiveHelper helper = new ArchiveHelper();
			helper.Config = araclar.ApiAyarlari.VarsayilanAyarlar.Config;
			// Only the first signature inside the time stamp is converted.
			helper.EST2ESXL (zd.TimeStampValues.TimeStamp.SignatureInfos[0]);
		}

		/**
		 * Verilen imzanın en son arşiv zaman damgasını getirir.
		 */
		public static ZamanDamgasi SonArsivZamanDamgasiniAl(Imza imza) {
			ZamanDamgasi[] arsivZDs = ArsivZamanDamgalariniGetir(imza);
			if (arsivZDs == null || arsivZDs.Length == 0) {
				return null;
			}

			ZamanDamgasi zd = arsivZDs [0];

			foreach (ZamanDamgasi d in arsivZDs) {
				// Strictly later replaces, so with equal dates the first listed stamp is returned.
				if (d.Tarih > zd.Tarih) {
					zd = d;
				}
			}

			return zd;
		}
	}
}
