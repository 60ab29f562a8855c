/*
 * Checks a certificate's signature chain against a root key store picked for the current
 * signature. On success it records the root that was reached, unless the certificate is itself a
 * root.
 */
using ZalneRio;
using CalvoTec.Validation.Root.Store;

namespace CalvoTec
{
	class CertificateSignatureCheck : ValidationMemberBase
	{
		IVerificationProvider verifier;

		public CertificateSignatureCheck(IVerificationProvider verifier)
		{
			this.verifier = verifier;
		}

		public override Result Process(CertificateInfo certInfo)
		{
			Result result = new Result(this);
			RootCertificateStoreBase rootKeyStorageProvider = RootCertificateStoreFactory.CreateStore(signatureInfo);
			CertificateVerifier verifier = new CertificateVerifier(certInfo, rootKeyStorageProvider);
			// this.verifier is the injected provider field, while the unqualified verifier is the
			// local chain verifier that shadows it.
			result.AddInnerResult(verifier.Verify(this.verifier));
			if (result.Code != ResultCode.Success)
			{
				return result.ReturnFailed("Sertifika imzası doğrulanamadı!", result.Code);
			}

			result.Message = "Sertifikanın Kök İmzası Doğrulandı";
			//kök sertifika addCertificate metoduna gönderiliyor.
			if (!certInfo.IsRoot)
			{
				addCertificate(CertificateType.RootCertificate, verifier.Root);
			}

			return result;
		}
	}
}
