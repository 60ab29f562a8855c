namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Values are explicit from 0 to 6. Keep them when adding providers.
	/// </summary>
	public enum ZamanDamgasiSaglayici
	{
		EGuven = 0,

		KamuSM = 1,

		Turktrust = 2,

		ETugra = 3,

		KamuSMv2 = 4,

		KamuSMv512 = 5,

		Diger = 6

	}
}
