/*
 * SilZorunlu is computed as Sil + 1 = 2, while Ocsp and OcspZorunlu take the values 4 and 8.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
    public enum IptalVerisiKayitSeviyesi
	{
		Kaydetme = 0,
		Sil = 1,
		SilZorunlu = Sil + 1,
		Ocsp = 4,
		OcspZorunlu = 8
	}
}
