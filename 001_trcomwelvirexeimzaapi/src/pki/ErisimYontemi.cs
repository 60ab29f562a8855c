/*
 * Two values, 0 and 1; default(ErisimYontemi) is SertifikaOtoriteSaglayicilar.
 */
namespace tr.com.welvirex.eimza.api.pki
{
	public enum ErisimYontemi
	{
		SertifikaOtoriteSaglayicilar = 0,

		Ocsp = 1
	}
}
