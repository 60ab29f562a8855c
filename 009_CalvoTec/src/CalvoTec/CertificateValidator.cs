/*
 * Validates a certificate by running, in order, the checks CertificateValidationSet lists for its
 * role, and by recursively validating any further certificates a check queues. The static Validate
 * overloads wrap a lone certificate in a SignatureInfoProxy for the given date; the internal
 * constructor also accepts a real signature's info and signing time. One instance remembers every
 * certificate it has started on, so a certificate met again during the recursion is reported as
 * already done instead of being checked twice or looping.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using CalvoTec.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoTec
{
    public class CertificateValidator : IConfigurable
    {

        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            get { return config ?? WelvirexConfig.DefaultConfig; }
            set { config = value; }
        }

        /// <summary>
        /// Certificates this instance has begun validating; the list is shared by all recursive
        /// Validate calls of one run.
        /// </summary>
        protected List<CertificateInfo> validatedCerts;
        protected DateTime signingTime;
        protected SignatureInfo signatureInfo;
        internal CertificateValidator(DateTime signingTime, SignatureInfo signatureInfo)
        {
            validatedCerts = new List<CertificateInfo>();
            this.signingTime = signingTime;
            this.signatureInfo = signatureInfo;
            // Setting the control time here makes the signing time the default check date for
            // every member built later.
            this.signatureInfo.setControlTime(signingTime);
        }

        public static Result Validate(CertificateInfo certificate, CertificateType cerType, DateTime date)
        {
            return Validate(certificate, cerType, date, WelvirexConfig.DefaultConfig);
        }

        public static Result Validate(CertificateInfo certificate, CertificateType cerType, DateTime date, WelvirexConfig cfg)
        {
            SignatureInfoProxy signatureInfoProxy = new SignatureInfoProxy(certificate, date);
            CertificateValidator v = new CertificateValidator(date, signatureInfoProxy);
            CertificateTypeAndInfo cb = new CertificateTypeAndInfo(cerType, certificate);
            v.Config = cfg;
            return v.Validate(cb);

        }

        internal Result Validate(CertificateTypeAndInfo certificateTypeAndInfo)
        {   
            Result result = new Result("Validator", ResultCode.SUCCESSFUL);
            CertificateInfo cert = certificateTypeAndInfo.Value;
            string subjectName = cert.GetSubjectName(NameType.CN);

            // A repeat returns SUCCESSFUL with only a message, which also ends any cycle where a
            // certificate's checks lead back to itself.
            if (validatedCerts.Contains(cert))
            {
                result.Message = String.Format("{0} : Sertifika için doğrulama işlemi daha önceden yapıldı.", subjectName);
                return result;
            }

            CertificateValidationSet valSet = new CertificateValidationSet();
            WelvirexConfig.CopyConfig(this, valSet);
            List<ValidationMemberBase> members = valSet.GetList(certificateTypeAndInfo, this.signatureInfo);
            
            // The certificate is recorded before the members run, so the guard above already
            // applies to recursive calls made from inside this loop.
            validatedCerts.Add(cert);
            foreach (ValidationMemberBase member in members)
            {
                result.AddInnerResult(member.Process(cert));

                // An INTERNAL_ERROR from a revocation handler that allows a next checker is
                // processed once more and does not break here. The member's queued certificates
                // are still validated, and the check after them ends the loop if the code is still
                // not SUCCESSFUL. Any other non-success breaks at once.
                if (result.Code == ResultCode.INTERNAL_ERROR && member is CertificateRevocationHandler)
                {
                    // İç hata tekrar denenebilir olarak read ediliyor
                    if ((member as CertificateRevocationHandler).CanUseNextChecker)
                    {
                        result.AddInnerResult((member as CertificateRevocationHandler).Process(cert));
                    }
                }
                else if (result.Code != ResultCode.SUCCESSFUL)
                {
                    break;
                }
                // Certificates a member queued during Process are validated with this same
                // instance, stopping at the first one that fails.
                foreach (CertificateTypeAndInfo certificateType in member.CertificatesToBeValidated)
                {
                    result.AddInnerResult(Validate(certificateType));
                    if (result.Code != ResultCode.SUCCESSFUL)
                    {
                        break;
                    }
                }
                if (result.Code != ResultCode.SUCCESSFUL)
                {
                    break;
                }
            }
            if (result.Code == ResultCode.SUCCESSFUL)
            {
                result.Message = String.Format("{0} : Sertifika Geçerli. İmza Tarihi: {1}", subjectName, signingTime.ToLocalTime().ToString());
            }
            else if (result.Code == ResultCode.INTERNAL_ERROR)
            {
                result.Message = String.Format("{0} : Sertifika Doğrulama İşlemi Tamamlanamadı!", subjectName);
            }
            else
            {
                result.Message = String.Format("{0} : Sertifika Geçerli Değil!", subjectName);
            }
            return result;
        }
    }
}
