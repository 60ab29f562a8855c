/*
 * Three values with implicit numbering 0, 1 and 2; each name adds a suffix to the previous one.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum ImzalamaZamaniTipi
	{
		ZamanDamgasi,
		ZamanDamgasi_BeyanEdilenImzalamaZamani,
		ZamanDamgasi_BeyanEdilenImzalamaZamani_SimdikiZaman
	}
}
