/*
 * Runs the reference check on every revocation list embedded in the signature, nesting one result
 * per list under a summary result.
 */
using asnx509 = BelmeTo.X509;
using ZalneRio;
using CalvoTec.Validation.Crl.Check;

namespace CalvoTec
{
	class CrlReferenceValueCheck : ReferenceValueCheck
	{
		public override Result Process()
		{
			Result mainResult = new Result(this);
			mainResult.Code = ResultCode.Success;

			// A signature with no embedded lists has nothing to match, so it passes.
			if (signatureInfo.CrlValues == null || signatureInfo.CrlValues.Count == 0)
			{
				mainResult.Code = ResultCode.Success;
				mainResult.Message = "İmza dahilinde sil yer almiyor.";
				return mainResult;
			}

			mainResult.Message = "İmza dahilindeki sillerin referanslari kontrol ediliyor...";

			CrlReferenceChecker checker = new CrlReferenceChecker(signatureInfo);
			Result crlResult = null;

			int crlIndex = 1;
			foreach (asnx509.CertificateList crl in signatureInfo.CrlValues)
			{
				crlResult = new Result(this);
				crlResult.Code = ResultCode.Success;
				crlResult.Message = string.Format("{0}. Sil icin referans kontrol ediliyor...", crlIndex++);

				crlResult.AddInnerResult(checker.Check(crl.Encode())); 
				mainResult.AddInnerResult(crlResult);
				// Stops at the first list whose check does not succeed, so later lists are neither
				// checked nor reported.
				if (crlResult.Code != ResultCode.Success)
				{
					break;
				}
			}
		
			return mainResult;
		}
	}
}
