/*
 * Passes a certificate only if its key usage extension has the bit chosen in the constructor set;
 * a missing extension or a decode error fails.
 */
using System;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;

namespace CalvoTec
{
	class KeyUsageCheck : ValidationMemberBase
	{
		private KeyUsageFlags keyUsageFlag;

		public KeyUsageCheck(KeyUsageFlags flag)
		{
			keyUsageFlag = flag;
		}

		#region VALIDATIONMEMBER Members

		public override Result Process(CertificateInfo certInfo)
		{
			Certificate cert = certInfo.ToAsnCertificate();
			Result result = new Result(this);
			Extension extension = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.15");
			try
			{
				if (extension == null)
				{
					return result.ReturnFailed("Sertifikada anahtar yetkileri eklentisi ve " + 
						EnumHelper.GetKeyUsageName(keyUsageFlag) + " anahtar yetkisi yer almıyor.");
				}

				KeyUsage keyUsage = new KeyUsage();
				keyUsage.Decode(extension.ExtnValue.Octet);

				// The test passes when any bit of the flag is set: usage bits 0110 AND a flag of
				// 0100 give 0100, which is non-zero, so a flag that combines several bits needs
				// only one of them.
				if ((keyUsage.ValueAsInteger & (int)keyUsageFlag) == 0)
				{
					return result.ReturnFailed(string.Format("Sertifika, {0} anahtar kullanımına sahip değil!", EnumHelper.GetKeyUsageName(keyUsageFlag)));
				}
				else
				{
					result.Message = string.Format("Sertifika, {0} anahtar kullanımına sahip", EnumHelper.GetKeyUsageName(keyUsageFlag));
				}
			}
			catch (Exception exp)
			{
				return result.ReturnFailed(exp.Message);
			}

			return result;
		}

		#endregion
	}
}
