/*
 * Five values numbered 0 to 4 that name certificate kinds.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum SertifikaTipi
    {
		ImzaciSertifika = 0,
        
        CrlImzalamaSertifikasi = 1,

        OcspImzalamaSertifikasi = 2,

        ZamandamgasiSertifikasi = 3,
        
        KokSertifika = 4
    }
}
