namespace tr.com.welvirex.eimza.api.mobilimza
{
    /// <summary>
    /// Mobil imzalama sürecinde imzalanacak özet değerini, imzacı sertifikasını,
    /// üretilen imza değerini ve süreci iptal etme bilgisini taşır.
    /// </summary>
    public class MobilImzaParametreleri
    {
        /// <summary>
        /// Plain holder with no checks; any of the arrays may be null.
        /// </summary>
        byte[] imzalanacakOzetDegeri, imzaDegeri, imzaciSertifika;
        bool iptal;
        /// <summary>
        /// Internal constructor, so only this library creates the object and passes it to the
        /// signing step.
        /// </summary>
        internal MobilImzaParametreleri()
        {
        }
        /// <summary>
        /// Girdi bilgisi olarak imzalanacak ozet değerini belirtir.
        /// </summary>
        public byte[] ImzalanacakOzetDegeri
        {
            set { imzalanacakOzetDegeri = value; }
            get { return imzalanacakOzetDegeri; }
        }
        /// <summary>
        /// Çıktı bilgisi olarak dönecek olan imza değerini belirtir.
        /// </summary>
        public byte[] ImzaDegeri
        {
            set { imzaDegeri = value; }
            get { return imzaDegeri; }
        }
        /// <summary>
        /// Girdi bilgisi olarak imzacı sertifikasını belirtir.
        /// </summary>
        public byte[] ImzaciSertifika
        {
            set { imzaciSertifika = value; }
            get { return imzaciSertifika; }
        }
        /// <summary>
        /// İmzalama sürecinin iptal edilip edilmeyeceğini belirtir.
        /// </summary>
        public bool Iptal
        {
            // The signing process reads this to decide whether to stop; it starts false.
            set { iptal = value; }
            get { return iptal; }
        }
    }
}
