/*
 * P1 to P4 are 1 to 4; ImzaProfili rejects P1 with ArgumentException.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum TanimliImzaProfilleri
	{
        P1 =1, P2, P3, P4
    }
}
