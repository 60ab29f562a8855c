/*
 * Passes a certificate only if it appears in the shared external root store with identical encoded
 * bytes.
 */
using System;
using ZalneRio;
using CalvoTec.Validation.Root.Store;


namespace CalvoTec
{
	class TrustedRootsCheck : ValidationMemberBase
	{
		public TrustedRootsCheck()
		{
		}

		public override Result Process(CertificateInfo certInfo)
		{
			Result result = new Result(this);
			RootCertificateStoreBase store = ExternalRootCertificateStore.Instance;
			// IndexOf finds a candidate by CertificateInfo equality; the raw byte comparison then
			// requires an exact encoding match.
			int possibleIndex = store.RootCerts.IndexOf(certInfo);
			if (possibleIndex >= 0)
			{
				if (Utils.AreEqual(store.RootCerts[possibleIndex].RawData, certInfo.RawData))
				{
					result.Message = string.Format("Sertifika Güvenilen Kök Sertifikalar Arasında Bulunuyor.");
					return result;
				}
			}

			return result.ReturnFailed("Sertifikada Güvenilen Kök Sertifikaları Arasında Bulunmuyor!"); 
		}
	}
}
