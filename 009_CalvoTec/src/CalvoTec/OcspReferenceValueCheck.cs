/*
 * Runs the reference check on every OCSP response embedded in the signature, nesting one result
 * per response under a summary result that starts as Success.
 */
using ZalneRio;
using CalvoTec.Validation.Ocsp.Check;
using asnx509 = BelmeTo.X509;

namespace CalvoTec
{
	class OcspReferenceValueCheck : ReferenceValueCheck
	{
		public override Result Process()
		{
			Result mainResult = new Result(this);
			mainResult.Code = ResultCode.Success;

			// With no embedded responses there is nothing to match, so the check passes.
			if (signatureInfo.OcspValues == null || signatureInfo.OcspValues.Count == 0)
			{
				mainResult.Code = ResultCode.Success;
				mainResult.Message = "İmza dahilinde ocsp cevabi yer almiyor.";
				return mainResult;
			}

			mainResult.Message = "İmza dahilindeki ocsp cevaplarinin referanslari kontrol ediliyor...";

			OcspReferenceChecker checker = new OcspReferenceChecker(signatureInfo);
			Result ocspResult = null;

			int ocspIndex = 1;
			foreach (asnx509.BasicOCSPResponse ocspResponse in signatureInfo.OcspValues)
			{
				ocspResult = new Result(this);
				ocspResult.Code = ResultCode.Success;
				ocspResult.Message = string.Format("{0}. Ocsp cevabi icin referans kontrol ediliyor...", ocspIndex++);

				ocspResult.AddInnerResult(checker.Check(ocspResponse.Encode())); 
				mainResult.AddInnerResult(ocspResult);
				// Stops at the first response whose check does not succeed; later responses are
				// neither checked nor reported.
				if (ocspResult.Code != ResultCode.Success)
				{
					break;
				}
			}

			return mainResult;
		}
	}
}
