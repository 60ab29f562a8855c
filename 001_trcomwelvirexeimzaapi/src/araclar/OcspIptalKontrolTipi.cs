namespace tr.com.welvirex.eimza.api.araclar {
	/// <summary>
	/// The combined members give the two sources in the order they are named. Values are explicit
	/// from 0.
	/// </summary>
	public enum OcspIptalKontrolTipi {
		Depo = 0,

		Eshs = 1,

		DepoEshs = 2,

		EshsDepo = 3
	}
}
