/*
 * Checks that a certificate's validity period covers the time passed in by the recipes, or the
 * current time when none is given.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using System;

namespace CalvoTec
{
    internal class ValidityTimeCheck : ValidationMemberBase
    {
        private DateTime? time;

        public ValidityTimeCheck(DateTime? time)
        {
            this.time = time;
        }

        public override Result Process(CertificateInfo certInfo)
        {
            BelmeTo.X509.Certificate cert = certInfo.ToAsnCertificate();
            Result result = new Result(this, ResultCode.SUCCESSFUL);

            // A null time means the check runs against the current moment.
            DateTime timeToCheck = time ?? DateTime.Now;

            // Both sides are compared in UTC, and the bounds are inclusive: a time exactly equal
            // to NotBefore or NotAfter passes, and only a time strictly outside the period fails.
            if (timeToCheck.ToUniversalTime() > cert.TbsCertificate.Validity.NotAfter.Value.ToUniversalTime() ||
                timeToCheck.ToUniversalTime() < cert.TbsCertificate.Validity.NotBefore.Value.ToUniversalTime())
            {
                string message = "Sertifika imzalama tarihinde ({0}) geçerlilik süresi içinde değil! (Geçerlilik Başlangıç : {1} - Geçerlilik Bitiş : {2})";
                // Times in the message are shown in local time, while the comparison above used
                // UTC.
                message = String.Format(message, timeToCheck.ToLocalTime().ToString(), cert.TbsCertificate.Validity.NotBefore.Value.ToLocalTime().ToString(), cert.TbsCertificate.Validity.NotAfter.Value.ToLocalTime().ToString());
                return ResultReturner.ReturnFailed(result, message);
            }
            result.Message = "Sertifika imzalama tarihinde ({0}) geçerlilik süresi içinde. (Geçerlilik Başlangıç : {1} - Geçerlilik Bitiş : {2})";
            result.Message = String.Format(result.Message, timeToCheck.ToLocalTime().ToString(), cert.TbsCertificate.Validity.NotBefore.Value.ToLocalTime().ToString(), cert.TbsCertificate.Validity.NotAfter.Value.ToLocalTime().ToString());
            return result; 
        }
    }
}
