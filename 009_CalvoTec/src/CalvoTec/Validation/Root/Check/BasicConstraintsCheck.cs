/*
 * Checks a certificate's basic constraints extension. A certificate without the extension fails.
 * When the check is built with isCA true, the decoded CA flag must also be set.
 */
using System;
using ZalneRio;
using BelmeTo.X509;
using ZalneRio.Parsing;

namespace CalvoTec.Validation.Root.Check
{
    class BasicConstraintsCheck : ValidationMemberBase
    {
        private bool isCA;

        public BasicConstraintsCheck(bool isCA)
        {
            this.isCA = isCA;
        }

        #region IValidationMember Members

        public override Result Process(CertificateInfo certInfo)
        {
            Certificate cert = certInfo.ToAsnCertificate();

            Result result = new Result(this, ResultCode.Successfull);
            Extension exten = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.19");
            try
            {
                if (null == exten)
                    return ResultReturner.ReturnFailed(result, "Sertifikada Temel Kısıtlar Eklentisi bulunamadi!");
                else
                {
                    // check if it is a valid constraint
                    BasicConstraints basicConstr = new BasicConstraints();
                    basicConstr.Decode(exten.ExtnValue.Octet);
                    
                    // With isCA false the extension's presence is enough, so a certificate whose
                    // CA flag is false still passes. With isCA true, a CA value of false fails.
                    if (!isCA || basicConstr.CA.Value)
                    {
                        result.Message = string.Format("Sertifikada Temel Kısıtlar Eklentisi mevcut");
                        return result;
                    }
                    return ResultReturner.ReturnFailed(result, "Sertifika, Sertifika Otoritesi yetkisine sahip bir sertifika değil!");
                }
            }
            catch (Exception ex)
            {
                // Errors while decoding or reading the extension inside the try become a failed
                // result carrying the exception message, instead of propagating.
                return ResultReturner.ReturnFailed(result, string.Format("Sertifikada Temel Kısıtlar Eklentisi doğrulamasında hata oluştu. Hata : {0}", ex.Message)); 
            }
        }

        #endregion
    }
}
