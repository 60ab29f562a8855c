/*
 * Validates one timestamp of an XML signature in two steps. First the timestamp token is verified
 * cryptographically with the given provider. Only if that result is Ok is its signing certificate
 * validated as a timestamping certificate through XmlCertificateValidator. The signatureInfo
 * passed to the constructor is handed to that certificate validator as context, and the code of
 * the result tree decides the message.
 */
using BelmeTo.ESF;


using ZalneRio.Config;
using ZalneRio;
using ZalneRio.Ocsp;

namespace CalvoTec
{
    /// <summary>
    /// Zaman damgası geçerlilik denetlemek için kullanılır.
    /// </summary>
    public class XmlTimeStampValidator : IConfigurable
    {
        private WelvirexConfig config;

        /// <summary>
        /// Doğrulama için gerekli ayarları görüntüler.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                // When no config has been set, the shared default is used.
                if (config == null) return WelvirexConfig.DefaultConfig;
                return config;
            }
            set
            {
                config = value;
            }
        }

       /// <summary>
       /// Both fields are set only in the constructor and are read by each call to Validate.
       /// </summary>
       TimeStampValues timeStamp;
        SignatureInfo signatureInfo;

        /// <summary>
        /// Kullanılan yapıcı.
        /// </summary>
        /// <param name="timeStamp">Geçerlilik kontrolü yapılacak zaman damgası.</param>
        /// <param name="signatureInfo">internal constructor SignatureProxy ile beraber kullanıldı.</param>
        public XmlTimeStampValidator(TimeStampValues timeStamp, SignatureInfo signatureInfo)
        {
            this.timeStamp = timeStamp;
            this.signatureInfo = signatureInfo;
        }

        /// <summary>
        /// Zaman damgasını doğrular.
        /// </summary>
        /// <returns>Doğrulama sonuç ağacı.</returns>
        public Result Validate(IVerificationProvider verifier)
        {
            Result res = new Result(this, ResultCode.Ok);

            // DigestValue + Signature + Revocation bilgilerine bakılır. Kök sertifikaya kadar
            res.AddInnerResult(timeStamp.Verify(verifier));

            // A failed token check returns at once, so the certificate of a token that did not
            // verify is never examined.
            if (res.Code != ResultCode.Ok)
            {
                res.Message = "Zaman damgası imzası kriptografik olarak geçersiz!";
                return res;
            }

            // Sertifikayi dogrular
            CertificateTypeAndInfo certInfo = new CertificateTypeAndInfo(CertificateType.TimeStampingCertificate,
                                                                        timeStamp.CertInfo);

            // The certificate is checked at the timestamp's own time, and each call builds a new
            // validator, so its list of already validated certificates starts empty.
            XmlCertificateValidator xmlCertValidator = new XmlCertificateValidator(timeStamp.Time,
                signatureInfo);

            // The config must be copied before Validate, or the certificate check runs with the
            // default settings instead of this validator's.
            WelvirexConfig.CopyConfig(this, xmlCertValidator);

            res.AddInnerResult(xmlCertValidator.Validate(certInfo));

            // Any code other than Ok, Failed or INTERNAL_ERROR leaves the message unset here.
            if (res.Code == ResultCode.Ok)
            {
                res.Message = "Zaman damgası geçerli.";
            }
            else if (res.Code == ResultCode.Failed)
            {
                res.Message = "Zaman damgası sertifikası geçersiz!";
            }
            else if (res.Code == ResultCode.INTERNAL_ERROR)
            {
                res.Message = "Zaman damgası sertifikası kontrolü tamamlanamadı!";
            }

            return res;
        }
    }
}
