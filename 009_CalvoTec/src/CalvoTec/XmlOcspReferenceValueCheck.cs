/*
 * Checks the references of the OCSP responses carried in an XML signature. Each response in the
 * XmlSignatureInfo's OcspValuesNB is encoded and passed to an XmlOcspReferenceChecker, and each
 * outcome is wrapped in its own numbered inner result. The signatureInfo field comes from the base
 * class and must be an XmlSignatureInfo for the loop to run.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.ESF;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Ocsp;
using CalvoTec.Validation;
using CalvoTec.Validation.Ocsp.Check;
using CalvoTec.Properties;

namespace CalvoTec
{
    class XmlOcspReferenceValueCheck : ReferenceValueCheck
    {
        public override Result Process() {
            Result result = new Result(this, ResultCode.Ok);
            result.Code = ResultCode.Ok;

            if (signatureInfo.OcspValues == null || signatureInfo.OcspValues.Count == 0)
            {
                result.Code = ResultCode.Ok;
                result.Message = "İmza dahilinde ocsp cevabi yer almiyor.";

            }

            result.Message = "İmza dahilindeki ocsp cevaplarinin referanslari kontrol ediliyor...";

            #region OcspReferenceChecker ile kontrol

            XmlOcspReferenceChecker checker = new XmlOcspReferenceChecker(signatureInfo);
            Result res = null;
            int i = 1;
            foreach (OCSPResponse ocspVal in  (signatureInfo as XmlSignatureInfo).OcspValuesNB)
            {
                res= new Result(this, ResultCode.Ok);
                res.Code = ResultCode.Ok;
                // Numbering starts at 1 and counts only the responses that are reached.
                res.Message = string.Format("{0}. Ocsp cevabi icin referans kontrol ediliyor...",i++);
                res.AddInnerResult( checker.Check(ocspVal.Encode()));
                result.AddInnerResult(res);
                // The first response that is not Ok stops the loop. For example, with three
                // responses where the second fails, the third is never checked.
                if (res.Code != ResultCode.Ok)
                {
                    break;
                }
            }

            #endregion

            return result;
        }
    }
}
