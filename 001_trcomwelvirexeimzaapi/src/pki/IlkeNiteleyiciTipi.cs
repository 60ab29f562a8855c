/*
 * Values 1 and 2; no member is 0, so the default value is unnamed.
 */
namespace tr.com.welvirex.eimza.api.pki
{
	public enum IlkeNiteleyiciTipi
	{
		CpsUri = 1,

		KullaniciNotu = 2
	}
}
