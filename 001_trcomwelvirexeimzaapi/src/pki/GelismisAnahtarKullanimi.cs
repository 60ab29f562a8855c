/*
 * Seven consecutive values 0 to 6, not bit flags, so each value names exactly one usage.
 */
namespace tr.com.welvirex.eimza.api.pki
{
	public enum GelismisAnahtarKullanimi
	{
		Genel = 0,

		SunucuKimliklendirme = 1,

		IstemciKimliklendirme = 2,
		
		KodImzalama = 3,

		EPostaKoruma = 4,

		Zamandamgasi = 5,

		OcspImzalama = 6
	}
}
