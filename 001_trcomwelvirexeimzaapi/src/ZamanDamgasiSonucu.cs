using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Zaman damgası atma işleminin sonucunu tutan sınıftır
    /// </summary>
    public class ZamanDamgasiSonucu
    {
        /// <summary>
        /// Zaman damgasının geçerliliğini belirten sonuç
        /// </summary>
        public KontrolBilgisi Sonuc { get; internal set; }

        /// <summary>
        /// Zaman damgası bilgisi
        /// </summary>
        public ZamanDamgasi ZamanDamgasi { get; internal set; }
    }
}
