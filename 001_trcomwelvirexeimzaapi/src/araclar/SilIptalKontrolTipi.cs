/*
 * Four values 0 to 3; the first two share names with OcspIptalKontrolTipi.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum SilIptalKontrolTipi
	{
		Depo = 0,

		Eshs = 1,

        Servis = 2,

		Ozel = 3
	}
}
