/*
 * Four currency codes numbered 0 to 3, with TRY as the default.
 */
namespace tr.com.welvirex.eimza.api.pki
{
	public enum ParaBirimi
	{
		TRY = 0,
		EUR = 1,
		USD = 2,
		TRL = 3
	}
}
