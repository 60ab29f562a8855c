using System;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Validation
{
    class PathLengthCheck : ValidationMemberBase
    {
        private int minLength;

        public PathLengthCheck(int minLength)
        {
            this.minLength = minLength;
        }

        public override Result Process(CertificateInfo certInfo)
        {
            Certificate cert = certInfo.ToAsnCertificate();
            Result result = new Result(this, ResultCode.Ok);
            // This lookup and ToAsnCertificate run before the try block, so their exceptions reach
            // the caller instead of becoming Failed.
            Extension ext = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.19");
            try
            {
                if (ext == null)
                {
                    return ResultReturner.ReturnFailed(result, "Extension bulunamadi.");                    
                }
                else
                {
                    BasicConstraints basCons = new BasicConstraints();
                    basCons.Decode(ext.ExtnValue.Octet);
                    // Example: with minLength 2, a constraint of 2 or 3 passes and a constraint of
                    // 1 fails.
                    if (minLength <= basCons.PathLenConstraint.Value)
                    {
                        return result;
                    }
                    else 
                    {
                        return ResultReturner.ReturnFailed(result, 
                            string.Format("Kök sertifikanin yol derinligi en az {0} olmali", minLength));
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultReturner.ReturnFailed(result, ex.Message);
            }
        }
    }
}
