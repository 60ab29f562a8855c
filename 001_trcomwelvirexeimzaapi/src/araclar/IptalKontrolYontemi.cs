/*
 * Three values 0 to 2; OcspVeSil is its own value 2, not a bit combination of Ocsp and Sil.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
    public enum IptalKontrolYontemi
	{
		Ocsp = 0,

		Sil = 1,

		OcspVeSil = 2
	}
}
