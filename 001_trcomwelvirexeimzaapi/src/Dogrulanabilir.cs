using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
	/**
	 * Karar kütüphanesi içerisinde doğrulanabilen nesnelerin türemesi gereken sınıf.
	 */
	public abstract class Dogrulanabilir
	{
		/// <summary>
		/// Subclasses must check validity against the given settings.
		/// </summary>
		internal abstract KontrolBilgisi GecerliliginiKontrolEt (ApiAyarlari ayarlar);

		internal virtual KontrolBilgisi GecerliliginiKontrolEt () {
			// The parameterless form always uses the default settings.
			return GecerliliginiKontrolEt (ApiAyarlari.VarsayilanAyarlar);
		}
	}
}
