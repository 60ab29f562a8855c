/*
 * Requires the qualified-certificate statements extension and, depending on configuration, the
 * ETSI and TK statements inside it plus the TK certificate policy check.
 */
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;

namespace CalvoTec
{
	partial class QualificationCheck : ValidationMemberBase
	{
		public override Result Process(CertificateInfo certInfo)
		{
			Certificate cert = certInfo.ToAsnCertificate();
			Result result = new Result(this);
			// 1.3.6.1.5.5.7.1.3 is the qualified certificate statements extension OID; without it
			// the certificate fails whatever the configuration.
			Extension extension = cert.TbsCertificate.Extensions["1.3.6.1.5.5.7.1.3"];
			if (extension == null)
			{
				return result.ReturnFailed("Sertifikada Sertifika Nitelik İbareleri eklentisi yer almıyor!");
			}

			QCStatements qcs = new QCStatements();
			qcs.Decode(extension.ExtnValue.Octet);
			// Each configured statement must be present.
			if (Config.ETSIQualificationCheck)
			{
				if (getAttributeValue(qcs, "0.4.0.1862.1.1") == null)
				{
					return result.ReturnFailed("Sertifika ETSI uyumlu değil!");
				}
			}

			if (Config.TKQualificationCheck)
			{
				if (getAttributeValue(qcs, "2.16.792.1.61.0.1.5070.1.1") == null)
				{
					return result.ReturnFailed("Sertifika TK uyumlu değil! Nitelikli Sertifika İbarelerinde TK İbaresi Yok!");
				}
				Result policyCheckResult = TKExistsInCertificatePolicies(result, cert);
				// Only a Failed code stops here; any other code from the policy check falls
				// through to the success message.
				if (policyCheckResult.Code == ResultCode.Failed)
					return policyCheckResult;
			}

			result.Message = "Sertifikada nitelik ibareleri yer alıyor.";
			return result;
		}

		/// <summary>
		/// Returns the info of the first statement with the given OID, or null; a matching
		/// statement whose info is null counts as absent to the callers.
		/// </summary>
		private AsnType getAttributeValue(QCStatements qcs, string statementOid)
		{
			foreach (QCStatement statement in qcs)
			{
				if (statement.StatementId.Value == statementOid)
				{
					return statement.StatementInfo;
				}
			}
			return null;
		}
	}
}
