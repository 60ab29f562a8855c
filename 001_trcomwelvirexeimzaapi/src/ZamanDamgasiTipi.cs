/*
 * Five values numbered 1 to 5; none is 0, so default(ZamanDamgasiTipi) matches no named member.
 */
namespace tr.com.welvirex.eimza.api
{
	public enum ZamanDamgasiTipi
	{
		Imza = 1,

		ImzaVeReferanslarZamanDamgasi = 2,

		ReferanslarZamanDamgasi = 3,

		Arsiv = 4,

        Bilinmeyen = 5,
	}
}
