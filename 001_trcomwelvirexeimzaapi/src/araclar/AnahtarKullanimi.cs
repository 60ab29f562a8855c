/*
 * Nine values, each a distinct bit from 0x01 to 0x100, so a combination such as SayisalImza |
 * InkarEdilemezlik = 0x03 can be taken apart again.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum AnahtarKullanimi
	{
		SayisalImza = 0x01,
		InkarEdilemezlik = 0x02,
		AnahtarSifreleme = 0x04,
		VeriSifreleme = 0x08,
		AnahtarAnlasmasi = 0x10,
		SertifikaImzalama = 0x20,
		SilImzalama = 0x40,
		SadeceSifreleme = 0x80,
		SadeceSifreCozme = 0x100
	}
}
