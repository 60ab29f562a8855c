/*
 * Values 0 to 10 with 7 skipped, so SildenCikarma is 8 and GenelRisk is 10.
 */
namespace tr.com.welvirex.eimza.api.pki
{
	public enum IptalSebebi
	{
		Belirtilmemis = 0,

		AnahtarRiski = 1,

		ESHSRiski = 2,

		IliskiDegisikligi = 3,

		YerineGecilme = 4,

		IslemDurmasi = 5,

		Askida = 6,

		SildenCikarma = 8,

		AyricalikCekilmesi = 9,

		GenelRisk = 10
	}
}
