using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using BelmeTo.X509;

using ZalneRio;
using ZalneRio.Config;
using CalvoTec.Validation;

namespace CalvoTec
{
    /// <summary>
    /// Gelen parametreleri kontrol edilen sertifikaya ekleyerek CertificateValidationSet 
    /// nesnesine ulasmaya calisir.
    /// </summary>
    public class XmlCertificateValidator : IConfigurable {

        /// <summary>
        /// Null means the shared default configuration is used.
        /// </summary>
        private WelvirexConfig config;

        public WelvirexConfig Config {
            get {
                if (config == null) {
                    return WelvirexConfig.DefaultConfig;
                }
                return config;
            }
            set {
              config = value;
            }
        }

        /// <summary>
        /// Validate edilen sertifikaları kontrol etmek için bir liste.
        /// </summary>
        protected List<CertificateInfo> validatedCerts;

        /// <summary>
        /// İmza zamanı
        /// </summary>
        protected DateTime signingTime;

     /// <summary>
        /// SignatureInfo
        /// </summary>
        protected SignatureInfo signatureInfo;

        /// <summary>
        /// Constructor, setting up common parameters.
        /// </summary>
        internal XmlCertificateValidator( DateTime signingTime, SignatureInfo signatureInfo) {
            // Certificates already validated by this instance, so the recursion over issuer
            // certificates visits each one once and cannot loop.
            this.validatedCerts = new List<CertificateInfo>();
            
            this.signingTime = signingTime;
            this.signatureInfo = signatureInfo;
        }

        /// <summary>
        /// Sertifikayı validate etmek için kullanilan methoddur.
        /// </summary>
        /// <param name="certificate">İstenen sertifika.</param>
        /// <param name="cerType">Sertifikanın neye ait olduğu.</param>
        /// <param name="date">Kontrolün yapıldığı tarih.</param>
        /// <returns>İşlemin sonucu.</returns>
        public static Result Validate(CertificateInfo certificate, 
            CertificateType cerType, DateTime date ) {
            return Validate(certificate, cerType, date, WelvirexConfig.DefaultConfig);
        }

        public static Result Validate(CertificateInfo certificate, 
            CertificateType cerType, DateTime date, WelvirexConfig cfg ) {

          // The static entry point wraps the bare certificate in a proxy carrying the date, so no
          // real signature is needed.
          SignatureInfoProxy sip = new SignatureInfoProxy(certificate, date);

            XmlCertificateValidator xcv = new XmlCertificateValidator(date,
            sip);

            CertificateTypeAndInfo certTypeInfo = new CertificateTypeAndInfo(cerType, 
                certificate);

            xcv.Config = cfg;
            return xcv.Validate(certTypeInfo);
        }

        internal Result Validate(CertificateTypeAndInfo certificateTypeAndInfo) {
            Result res = new Result("Validator", ResultCode.Ok);

            CertificateInfo cert = certificateTypeAndInfo.Value;
            string subjectName = cert.GetSubjectName(NameType.NameAndSurname);

            // eger validate edilen liste icinde aranan sertifika varsa
            // validasyon yapilmais bir return yapilsin.
            if (validatedCerts.Contains(cert)) {
                res.Message = string.Format("{0} : Sertifika için doğrulama işlemi daha önceden yapıldı.",  
                    subjectName);
                return res;
            }

            CertificateValidationSet validationSet = new CertificateValidationSet();
            WelvirexConfig.CopyConfig(this, validationSet);
            List<ValidationMemberBase> list = validationSet.GetList(certificateTypeAndInfo, signatureInfo);

            // Marked before processing, so a chain that leads back to this certificate stops
            // rather than recursing.
            validatedCerts.Add(cert);
            foreach (ValidationMemberBase member in list)
            {
                res.AddInnerResult(member.Process(cert));
                // For a revocation handler that could not complete (INTERNAL_ERROR) and allows a
                // next checker, it is processed again and the loop continues instead of breaking.
                if (res.Code == ResultCode.INTERNAL_ERROR && member is CertificateRevocationHandler) {
                    if ((member as CertificateRevocationHandler).CanUseNextChecker) {
                        res.AddInnerResult(( member as CertificateRevocationHandler).Process(cert));
                    }
                }// added for checker continuity
                else if (res.Code != ResultCode.Ok)
                {
                    break;
                }
                // Certificates a member asks for (such as issuers) are validated recursively; the
                // first non-Ok result ends both loops.
                foreach (CertificateTypeAndInfo certi in member.CertificatesToBeValidated)
                {
                    res.AddInnerResult(Validate(certi));
                    if (res.Code != ResultCode.Ok)
                    {
                        break;
                    }
                }
                if (res.Code != ResultCode.Ok)
                {
                    break;
                }
            }

            if (res.Code == ResultCode.Ok)
            {
                // The success message shows the signing time in local time.
                res.Message = string.Format("{0} : Sertifika Geçerli. İmza Tarihi: {1}",
                    subjectName, signingTime.ToLocalTime().ToString());
            }
            else if (res.Code == ResultCode.INTERNAL_ERROR)
            {
                res.Message = string.Format("{0} : Sertifika Doğrulama İşlemi Tamamlanamadı!",
                    subjectName);
            }
            else
            {
                res.Message = string.Format("{0} : Sertifika Geçerli Değil!",
                    subjectName);
            }

            return res;
        }
    }
}
