/*
 * Decides whether a certificate was revoked at signing time, using a certificate revocation list
 * fetched for it, and then records the certificate that signed the list. process fetches and
 * decodes the list, check turns the status from getStatus into a result and locates the signer,
 * and the time field set in the constructor is the signing moment that every revocation date is
 * compared with.
 */
using System;
using welvirex = BelmeTo.Extras;
using ZalneRio;
using ZalneRio.Config;
using BelmeTo.X509;
using BelmeTo.Extras;
using CalvoTec.Validation;

namespace CalvoTec
{
	class CrlCheck : CertificateRevocationHandler
	{
		private DateTime time;
		private IVerificationProvider verifier;

		public CrlCheck(DateTime time, IVerificationProvider verifier, bool checkGracePeriod) : base(checkGracePeriod) 
		{
			this.time = time;
			this.verifier = verifier;
		}

		#region VALIDATIONMEMBER Members

		protected override Result process(CertificateInfo certificate)
		{
			Result result = new Result(this);

			// Both flags must be set; an OCSP signing certificate without the no-check mark still
			// goes through the list lookup.
			if (certificate.IsOCSPSigningCertificate && certificate.OcspNoCheck)
			{
				result.Message = "Sertifikada OCSP No Check İbaresi Bulunuyor";
				return result;
			}

			welvirex.CertificateListLite crl = null;
			BelmeTo.X509.Certificate asnCertificate = certificate.ToAsnCertificate();

			ValidationSource source = ValidationSourceFactory.CreateValidationSource(ValidationType.Crl, signatureInfo, certificate, Config);
			WelvirexConfig.CopyConfig(this, source);
			SearchResult searchResult = source.GetData(certificate.RawData);
			result.AddInnerResult(searchResult.Result);
            // The source's code becomes this result's starting code, so the message branch after
            // check begins from the lookup outcome.
            result.Code = searchResult.Result.Code;

			// INTERNAL_ERROR (no usable list found) returns the source's own result, so the next
			// revocation checker is tried; Failed keeps it as an inner result and returns this one.
			if (searchResult.Result.Code == ResultCode.INTERNAL_ERROR)
			{
				return searchResult.Result;
			}
			else if (searchResult.Result.Code == ResultCode.Failed)
            {
                result.Message = "SİL Kontrolü sonucunda sertifika geçerli değil!";
                return result;
            }
			crl = new CertificateListLite();
			crl.Decode(searchResult.Data);
			// This informational entry is always Success and shows the signing time and the list's
			// validity window in local time; it reads NextUpdate.Value, so the list is expected to
			// carry a next-update time.
			result.AddInnerResult(new Result(this, string.Format("İmzalama tarihine ({0}) ilişkin SİL dosyası sistemde mevcut. SİL Geçerlilik Başlangıç : {1} - SİL Geçerlilik Bitiş : {2}",
				time.ToLocalTime().ToString(), crl.TbsCertList.ThisUpdate.Value.ToLocalTime().ToString(), crl.TbsCertList.NextUpdate.Value.ToLocalTime().ToString()), ResultCode.Success));
			result.AddInnerResult(check(crl, asnCertificate));
			if (result.Code == ResultCode.Success)
			{
				result.Message = "SİL Kontrolü sonucunda sertifika geçerli.";
			}
			else if (result.Code == ResultCode.INTERNAL_ERROR)
            {
                result.Message = "Sertifika için SİL kontrolü tamamlanamadı!";
            }
			else
			{
				result.Message = "SİL Kontrolü sonucunda sertifika geçerli değil!";
			}
			
			return result;
		}

		#endregion

		private Result check(welvirex.CertificateListLite crl, BelmeTo.X509.Certificate asnCertificate)
		{
			Result result = new Result(this);
			// The serial number is passed as the string Value of the big integer, and getStatus
			// matches it by string equality against each revoked entry.
			CertificateStatusInfo status = getStatus(crl, ((BelmeTo.AsnBigInteger)asnCertificate.TbsCertificate.SerialNumber).Value);

			if (status.Status == CertStatusType.Good)
			{
				result.Message = "Sertifika, SİL de yer almıyor. Durumu İyi";
			}
			else if (status.Status == CertStatusType.Revoked)
			{
				// Revocation after signing still passes: signed at 10:00 UTC and revoked at 12:00
				// UTC gives Success plus an Error-coded inner note advising archiving, while
				// revoked at 09:00 fails; equal times fail because the comparison is strict.
				if (time.ToUniversalTime() < status.RevocationTime.ToUniversalTime())
				{
					result.Message = "Sertifika, SİL de yer alıyor. İmzalama zamanı iptal zamanından daha önce.";
					result.AddInnerResult(new Result(this, "En kısa zamanda arşivleme işlemini yapmanız önerilir!", ResultCode.Error));
					result.Code = ResultCode.Success;
				}
				else
				{
					return result.ReturnFailed(string.Format("Sertifika, iptal listesi içersinde yer alıyor! {0} @{1}",
						status.Reason, status.RevocationTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")));
				}
			}
			else
			{
				return result.ReturnFailed("Sertifika durumu için ilgili Eshs de bilgi yer almıyor");
			}

			//sil imzacı sertifikaları bulunup addCertificate ile store a eklenecek
			CertificateInfo certInfo = new CertificateInfo(asnCertificate);
			CertificateInfo signerCert = null;
			// When the signature embeds certificates, the issuer is looked up only among them;
			// otherwise it is downloaded if configured, with the default root source as fallback
			// when that yields null.
			if (signatureInfo.CertificateValues != null && signatureInfo.CertificateValues.Count > 0)
			{
				CalvoTec.Validation.Root.RootSource rootSource = new CalvoTec.Validation.Root.RootSource(signatureInfo);
				signerCert = rootSource.GetIssuerCert(certInfo);
			}
			else
			{
				if (Config.DownloadESHSCert)
				{
				  signerCert = certInfo.DownloadIssuerCert(Config.GetCertProxy());
				}
				if (signerCert == null)
				{
					CalvoTec.Validation.Root.RootSource eshsCertificateSource = new CalvoTec.Validation.Root.RootSource();
					signerCert = eshsCertificateSource.GetIssuerCert(certInfo);
				}
			}
			if (signerCert == null)
			{
				return result.ReturnFailed("SİL imzacı sertifikası bulunamadı!");
			}

			// The issuer of the checked certificate is what gets recorded as the list's signer.
			addCertificate(CertificateType.CrlSignerCertificate, signerCert);

			return result;
		}

		private CertificateStatusInfo getStatus(CertificateListLite crl, string certificateSerialNumber)
		{
			CertificateStatusInfo csi = new CertificateStatusInfo();

			// A list without revoked entries has no raw revoked data, so the certificate is Good
			// without any decoding.
			if (crl.TbsCertList.RevokedCertificates.RawData == null)
			{
				csi.Status = CertStatusType.Good;
				return csi;
			}
			RevokedCertificates revokedList = new RevokedCertificates();
			revokedList.Decode(crl.TbsCertList.RevokedCertificates.Encode());
			foreach (RevokedCertificate rCert in revokedList)
			{
				//Sertifika serial no kontrolü
				if (rCert.UserCertificate.Value == certificateSerialNumber)
				{
					csi.Status = CertStatusType.Revoked;
					csi.RevocationTime = rCert.RevocationDate.Value;
					//Sertifika eklentileri ile ilgili kontroller
					if (rCert.CrlEntryExtensions != null && rCert.CrlEntryExtensions.Count > 0)
					{
						try
						{
							CRLReason reasonExtension = new CRLReason();
							// Only the first entry extension is decoded as the reason; if decoding
							// throws, the reason is left empty and the revocation still stands.
							reasonExtension.Decode(rCert.CrlEntryExtensions[0].ExtnValue.Octet);
							csi.Reason = Enum.GetName(reasonExtension.Reason.GetType(), reasonExtension.Reason);
						}
						catch
						{
							csi.Reason = string.Empty;
						}
					}

					// Stops at the first matching serial; if none match, Status keeps the value
					// CertificateStatusInfo starts with.
					break;
				}
			}
			return csi;
		}
	}
}
