/*
 * Passes a certificate only if its extended key usage extension lists the purpose chosen in the
 * constructor; a missing extension, a missing purpose or a decode error all fail.
 */
using System;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;
using CalvoTec.Resources;

namespace CalvoTec
{
	class ExtendedKeyUsageCheck : ValidationMemberBase
	{
		private string oidToBeSearched;
		private ExtKeyUsageType keyUsageType;

		public ExtendedKeyUsageCheck(ExtKeyUsageType keyUsage)
		{
			// The purpose OID is the enum's integer appended to the 1.3.6.1.5.5.7.3 arc, so a
			// value of 9 gives 1.3.6.1.5.5.7.3.9; enum values must therefore equal those arc
			// numbers.
			oidToBeSearched = "1.3.6.1.5.5.7.3." + (int)keyUsage;
			keyUsageType = keyUsage;
		}

		#region VALIDATIONMEMBER Members

		public override Result Process(CertificateInfo certInfo)
		{
			Certificate cert = certInfo.ToAsnCertificate();
			Result result = new Result(this);
			Extension extension = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.37");
			try
			{
				if (extension == null)
				{
					return result.ReturnFailed("Sertifikada genişletilmiş anahtar yetkileri eklentisi ve " + 
						EnumHelper.GetExtendedKeyUsageName(keyUsageType) + " anahtar yetkisi yer almıyor.");
				}

				ExtKeyUsageSyntax exKeyUsage = new ExtKeyUsageSyntax();
				exKeyUsage.Decode(extension.ExtnValue.Octet);
				// The first listed purpose that matches ends the search, so the order of purposes
				// in the extension does not matter.
				foreach (KeyPurposeId keyPurpose in exKeyUsage)
				{
					if (keyPurpose.Value == oidToBeSearched)
					{
						result.Message = string.Format("Sertifika {0} genişletilmiş anahtar kullanımına sahip", EnumHelper.GetExtendedKeyUsageName(keyUsageType));
						return result;
					}
				}
				return result.ReturnFailed(string.Format("Sertifika {0} genişletilmiş anahtar kullanımına sahip değil!", EnumHelper.GetExtendedKeyUsageName(keyUsageType)));
			}
			catch (Exception exp)
			{
				return result.ReturnFailed(exp.Message);
			}
		}

		#endregion
	}
}
