using System;

namespace tr.com.welvirex.eimza.api
{
	/**
	* Arşivlenebilen nesnelerin türemesi gereken sınıf.
	*/
	public abstract class Arsivlenebilir : ZamanDamgalanabilir {
	
		/**
		 * Zaman Damgası Ekler
		 */
		internal abstract override void ZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler);

		/**
		 * Referanslar üzerine zaman damgası ekler:
		 */
		internal virtual void ReferanslarZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler) {
			// Each wrapper only sets the stamp type; the actual stamping is done by the subclass.
			zamanDamgasiEkle(parametreler, ZamanDamgasiTipi.ReferanslarZamanDamgasi);
		}

		/**
		 * İmza ve referanslar üzerine zaman damgası ekler
		 */
		internal virtual void ImzaVeReferanslarZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler) {
			zamanDamgasiEkle(parametreler, ZamanDamgasiTipi.ImzaVeReferanslarZamanDamgasi);
		}
	
		/**
		 * Arşiv üzerine zaman damgası ekler.
		 */
		internal virtual void ArsivZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler) {
			zamanDamgasiEkle(parametreler, ZamanDamgasiTipi.Arsiv);
		}
	
		/**
		 * Zaman damgalarını ekler.
		 */
		protected internal virtual void zamanDamgasiEkle(ZamanDamgasiParametreleri parametreler, ZamanDamgasiTipi zdTipi) {
            // This changes the caller's parameter object, so after the call it keeps the last
            // stamp type used.
            parametreler.ZamanDamgasiTipi = zdTipi;
			ZamanDamgasiEkle(parametreler);
		}

		/// <summary>
		/// Subclasses supply how references and values are added for their own structure.
		/// </summary>
		internal abstract void ArsivReferanslariniEkle();
		internal abstract void ArsivDegerleriniEkle();
		internal abstract void ArsivReferansVeDegerleriniEkle(DateTime controlZamani);
	}
}
