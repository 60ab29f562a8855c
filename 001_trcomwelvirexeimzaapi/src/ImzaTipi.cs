/*
 * Signature type values where, apart from TANIMSIZ = 0, each is a distinct power of two.
 */
namespace tr.com.welvirex.eimza.api
{
    public enum ImzaTipi
	{
		TANIMSIZ = 0,
		BES = 1,
		EST = 2,
		ESC = 4,
		ESXLONG = 8,
		ESXTYPE1 = 16,
		ESXTYPE2 = 32,
		ESXLONGTYPE1 = 64,
		ESXLONGTYPE2 = 128,
		ESA = 256
	}
}
