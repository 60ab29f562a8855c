using System;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;

namespace CalvoTec
{
	partial class QualificationCheck
	{
		/// <summary>
		/// Checks that the certificate policies carry the TK qualified-certificate statement as the
		/// explicit text of a user notice (1.3.6.1.5.5.7.2.2); fails when the extension is missing
		/// or unreadable or no user notice has a text.
		/// </summary>
		private Result TKExistsInCertificatePolicies(Result result, Certificate cert)
		{
			Extension extension = cert.TbsCertificate.Extensions[Oids.ce.certificatePolicies.value];
			if (extension == null)
			{
				return result.ReturnFailed("Sertifikada Sertifika İlkeleri eklentisi yer almıyor!");
			}
			try
			{
				CertificatePolicies policies = new CertificatePolicies();
				policies.Decode(extension.ExtnValue.Octet);
				if (ExplicitTextOfUserNotice(policies) != null)
				{
					return result;
				}
			}
			catch (Exception)
			{
				return result.ReturnFailed("Sertifika İlkeleri eklentisi çözümlenemedi!");
			}
			return result.ReturnFailed("Sertifika TK uyumlu değil! Sertifika İlkelerinde TK İbaresi Yok!");
		}

		/// <summary>
		/// The explicit text of the first user notice (1.3.6.1.5.5.7.2.2) that has one; null if none has.
		/// </summary>
		internal static string ExplicitTextOfUserNotice(CertificatePolicies policies)
		{
			foreach (PolicyInformation policyInfo in policies)
			{
				foreach (PolicyQualifierInfo pqInfo in policyInfo.PolicyQualifiers)
				{
					if (pqInfo.PolicyQualifierId.Value != Oids.pkix.qt.unotice)
					{
						continue;
					}
					UserNotice notice = new UserNotice();
					notice.Decode(pqInfo.Qualifier.Encode());
					AsnString text = notice.ExplicitText.Value as AsnString;
					if (text != null && !String.IsNullOrEmpty(text.Value))
					{
						return text.Value;
					}
				}
			}
			return null;
		}
	}
}
