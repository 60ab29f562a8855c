/*
 * Two values numbered 0 and 1; the default, 0, is ESHS.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum ZamandamgasiYontemi
	{
		ESHS = 0,

		WelvirexServis = 1
	}
}
