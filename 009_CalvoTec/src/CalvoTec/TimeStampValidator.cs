using System;
using BelmeTo.ESF;


using ZalneRio.Config;
using ZalneRio;
using ZalneRio.Ocsp;

namespace CalvoTec
{
    /// <summary>
    /// Zaman damgası geçerlilik denetlemek için kullanılır.
    /// </summary>
    public class TimeStampValidator : IConfigurable
    {
        /// <summary>
        /// Falls back to the shared default configuration when none was set.
        /// </summary>
        private WelvirexConfig config;

        /// <summary>
        /// Doğrulama için gerekli ayarları görüntüler.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                if (config == null) return WelvirexConfig.DefaultConfig;
                return config;
            }
            set
            {
                config = value;
            }
        }

        /// <summary>
        /// Time at which the timestamp's certificate chain is checked.
        /// </summary>
        DateTime controlTime;
        TimeStampValues timeStamp;

        /// <summary>
        /// Kullanılan yapıcı.
        /// </summary>
        /// <param name="timeStamp">Geçerlilik kontrolü yapılacak zaman damgası.</param>
        /// <param name="controlTime">Zaman damgası geçerlilik kontrolünün yapılacağı zaman.</param>
        public TimeStampValidator(TimeStampValues timeStamp, DateTime controlTime)
        {
            this.timeStamp = timeStamp;
            this.controlTime = controlTime;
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

            // Any non-Ok cryptographic result stops before the certificate is checked.
            if (res.Code != ResultCode.Ok)
            {
                res.Message = "Zaman damgası imzası kriptografik olarak geçersiz!";
                return res;
            }

            // Sertifikayi dogrular
            CertificateTypeAndInfo certInfo = new CertificateTypeAndInfo(CertificateType.TimeStampingCertificate,
                                                                        timeStamp.CertInfo);

            // The certificate is validated at controlTime against the first signature inside the
            // timestamp token, so that list must not be empty.
            CertificateValidator certValidator = new CertificateValidator(controlTime,
                                                         timeStamp.TimeStamp.SignatureInfos[0]);

            WelvirexConfig.CopyConfig(this, certValidator);

            res.AddInnerResult(certValidator.Validate(certInfo));

            // A code other than Ok, Failed or INTERNAL_ERROR leaves the message unset.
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
