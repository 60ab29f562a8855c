using System;
using ZalneRio;
using ZalveRia;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
	/**
	 * Verilen sınıfları ve nesneleri, ilgili karar metotları ile doğrular.
	 */
	public static class Dogrulayici
	{
		static Dogrulayici() {
			// Validation is license-checked once, when the class is first used.
			Lisans.LisansKontroluYap (LisansTipi.Dogrulama);
		}

		/**
		 * Dogrulayici sinifinin GecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi GecerliliginiKontrolEt (Dogrulanabilir nesne) {
			return nesne.GecerliliginiKontrolEt ();
		}

		/**
		 * Dogrulayici sinifinin GecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi GecerliliginiKontrolEt (Dogrulanabilir nesne, ApiAyarlari ayarlar) {
			return nesne.GecerliliginiKontrolEt (ayarlar);
		}

		/**
		 * Dogrulayici sinifinin ImzaGecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi ImzaGecerliliginiKontrolEt (Imza imza, Boolean seriImzalariKontrolEt, ApiAyarlari ayarlar) {
			return imza.GecerliliginiKontrolEt (ayarlar, seriImzalariKontrolEt);
		}

		/**
		 * Dogrulayici sinifinin ImzaGecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi ImzaGecerliliginiKontrolEt (Imza imza, Boolean seriImzalariKontrolEt) {
			return imza.GecerliliginiKontrolEt (seriImzalariKontrolEt);
		}
	
		/**
		 * Dogrulayici sinifinin ImzaGecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi ImzaGecerliliginiKontrolEt (Imza imza, ApiAyarlari ayarlar) {
			return imza.GecerliliginiKontrolEt (ayarlar);
		}
	
		/**
		 * Dogrulayici sinifinin SertifikaGecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi SertifikaGecerliliginiKontrolEt (Sertifika sertifika, DateTime kontrolZamani, SertifikaTipi sertifikaTipi) {
			return SertifikaGecerliliginiKontrolEt (sertifika, kontrolZamani, sertifikaTipi, ApiAyarlari.VarsayilanAyarlar);
		}
	
		/**
		 * Dogrulayici sinifinin SertifikaGecerliliginiKontrolEt metodu
		 */
		public static KontrolBilgisi SertifikaGecerliliginiKontrolEt (Sertifika sertifika, DateTime kontrolZamani, SertifikaTipi sertifikaTipi, ApiAyarlari ayarlar) {
			return sertifika.GecerliliginiKontrolEt (kontrolZamani, sertifikaTipi, ayarlar);
		}

		/**
		 * Dogrulayici sinifinin OzetDegerIleDogrula metodu
		 */
		public static KontrolBilgisi OzetDegerIleDogrula (byte[] ozetDegeri, byte[] ayrikImza) {
			// The hash is given both as the data and as the file digest, so the detached signature
			// is checked against that hash without the original content.
			ImzaliVeri iv = new ImzaliVeri (ozetDegeri, ayrikImza);
			iv.DosyaOzetiBelirle (ozetDegeri);
			return Dogrulayici.GecerliliginiKontrolEt (iv);
		}
	}
}
