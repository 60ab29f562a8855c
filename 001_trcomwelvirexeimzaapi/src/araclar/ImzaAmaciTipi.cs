/*
 * Values run 1 to 6 because only KAYNAK is explicit and the rest count up from it.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
    public enum ImzaAmaciTipi
    {
        KAYNAK = 1, ALINDI, GONDERILDI, GONDEREN, ONAYLANDI, OLUSTURULDU
    }
}
