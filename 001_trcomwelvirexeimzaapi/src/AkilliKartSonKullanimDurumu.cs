/*
 * Defines three public enum values, numbered consecutively from 0 to 2.
 */
namespace tr.com.welvirex.eimza.api
{
	public enum AkilliKartSonKullanimDurumu
	{
		Imzalama = 0,
		SertifikayaErisim = 1,
		AnahtariKapat = 2
	}
}
