namespace tr.com.welvirex.eimza.api.xmlimza
{
    /// <summary>
    /// Xml imzalama parametreleri: the settings of the new XML signer (XmlImzaciSarilmis), kept in
    /// CalvoTec.XmlSigning.Api.XmlSigningParams; Kart and ImzaciSertifika keep the wrapper objects.
    /// </summary>
    public class XmlImzalamaParametreleri
    {
        private AkilliKart kart;

        private Sertifika sertifika;

        /// <summary>
        /// This holds every setting. The properties below only convert values into it and out of
        /// it.
        /// </summary>
        private CalvoTec.XmlSigning.Api.XmlSigningParams _params;

        public XmlImzalamaParametreleri()
        {
            _params = new CalvoTec.XmlSigning.Api.XmlSigningParams();
        }

        internal CalvoTec.XmlSigning.Api.XmlSigningParams Parameters
        {
            get { return _params; }
        }

        public araclar.XmlImzaYontemi ImzaYontemi
        {
            // Both casts map by numeric value, so XmlImzaYontemi and SigningMode must keep
            // matching numbers.
            get { return (araclar.XmlImzaYontemi)_params.SigningMode; }
            set { _params.SigningMode = (CalvoTec.XmlSigning.Api.SigningMode)value; }
        }

        public AkilliKart Kart
        {
            get { return kart; }
            set
            {
                kart = value;
                // Setting null also clears Device, so Kart and the wrapped parameters always
                // agree.
                _params.Device = kart != null ? kart.SigningDevice : null;
            }
        }

        public Sertifika ImzaciSertifika
        {
            get { return sertifika; }
            set
            {
                sertifika = value;
                // Setting null also clears SigningCertificate, the same as with Kart.
                _params.SigningCertificate = sertifika != null ? sertifika.CertificateInfo : null;
            }
        }
    }
}
