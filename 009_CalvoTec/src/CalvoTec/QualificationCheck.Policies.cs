using ZalneRio;
using BelmeTo;
using BelmeTo.X509;

namespace CalvoTec
{
	partial class QualificationCheck
	{
		/// <summary>
		/// Checks that the certificate policies extension names the TK qualified-certificate
		/// identifier (2.16.792.1.61.0.1.5070.1.1); fails when the extension is missing or
		/// unreadable or no policy carries it.
		/// </summary>
		private Result TKExistsInCertificatePolicies(Result result, Certificate cert)
		{
			Extension extension = cert.TbsCertificate.Extensions["2.5.29.32"];
			if (extension == null)
			{
				return result.ReturnFailed("Sertifikada Sertifika İlkeleri eklentisi yer almıyor!");
			}
			CertificatePolicies policies = new CertificatePolicies();
			try
			{
				policies.Decode(extension.ExtnValue.Octet);
			}
			catch
			{
				return result.ReturnFailed("Sertifika İlkeleri eklentisi çözümlenemedi!");
			}
			foreach (PolicyInformation policyInfo in policies)
			{
				if (policyInfo.PolicyIdentifier.Value == "2.16.792.1.61.0.1.5070.1.1")
				{
					return result;
				}
			}
			return result.ReturnFailed("Sertifika TK uyumlu değil! Sertifika İlkelerinde TK İbaresi Yok!");
		}
	}
}
