/*
 * Decides whether a certificate was revoked at signing time from an OCSP response fetched for it,
 * then records the OCSP signer certificate found inside that response. process fetches and decodes
 * the response, check turns the status from getStatus into a result, and ocspSignerCertificate
 * picks the signer. The time field set in the constructor is the signing moment that revocation
 * dates are compared with.
 */
using System;
using System.Linq;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Parsing;
using CalvoTec.Ocsp;
using CalvoTec.Validation;

namespace CalvoTec
{
	class OcspCheck : CertificateRevocationHandler
	{
		private DateTime time;
		private IVerificationProvider verifier;

		public OcspCheck(DateTime time, IVerificationProvider verifier, bool checkGracePeriod): base(checkGracePeriod)
		{
			this.time = time;
			this.verifier = verifier;
		}

		#region VALIDATIONMEMBER Members

		protected override Result process(CertificateInfo certInfo)
		{
			Result result = new Result(this);
			// Both flags must be set for an OCSP signing certificate to skip the lookup.
			if (certInfo.IsOCSPSigningCertificate && certInfo.OcspNoCheck)
			{
				result.Message = "Sertifikada OCSP No Check İbaresi Bulunuyor";
				return result;
			}

			Certificate cert = certInfo.ToAsnCertificate();
			ValidationSource source = ValidationSourceFactory.CreateValidationSource(ValidationType.Ocsp, signatureInfo, certInfo, Config);
			// Config is copied onto the source before GetData so the lookup runs with this
			// checker's settings.
			WelvirexConfig.CopyConfig(this, source);
			SearchResult searchResult = source.GetData(certInfo.RawData);
			
			// INTERNAL_ERROR (no usable response found) returns the source's own result, so the
			// next revocation checker is tried; Failed keeps it as an inner result and fails with
			// the signing time.
			if (searchResult.Result.Code == ResultCode.INTERNAL_ERROR)
			{
				return searchResult.Result;
			}
			else if (searchResult.Result.Code == ResultCode.Failed)
			{
				result.AddInnerResult(searchResult.Result);
				return result.ReturnFailed(string.Format("İmzalama tarihine ({0}) ilişkin Ocsp cevabı bulunamadı!",time.ToLocalTime().ToString()));
			}

			byte[] ocspResponsebytes = searchResult.Data;

			// For XML signatures the data is decoded as a full OCSP response and unwrapped to its
			// basic-response bytes; otherwise it is decoded directly as a basic response.
			if (signatureInfo is ZalneRio.XmlSignatureInfo)
			{
				OCSPResponse response = new OCSPResponse();
				response.Decode(searchResult.Data);
				ocspResponsebytes = response.ResponseBytes.Response.Octet;
			}

			BasicOCSPResponse ocspResponse = new BasicOCSPResponse();
			ocspResponse.Decode(ocspResponsebytes);
			OcspResponseParser parser = new OcspResponseParser(ocspResponsebytes);

			result.AddInnerResult(searchResult.Result);
			result.AddInnerResult(new Result(this, string.Format("İmzalama tarihine ({0}) ilişkin Ocsp cevabı sistemde mevcut. Ocsp Üretim Tarihi Geçerlilik Başlangıç : {1} ",
				time.ToLocalTime().ToString(), ocspResponse.TbsResponseData.ProducedAt.Value.ToLocalTime()), ResultCode.Success));
			result.AddInnerResult(check(ocspResponse, cert));
			if (result.Code == ResultCode.Success)
			{
				result.Message = "Ocsp Kontrolü sonucunda sertifika geçerli.";
			}
			else if (result.Code == ResultCode.INTERNAL_ERROR)
            {
                result.Message = "Sertifika için Ocsp Kontrolü tamamlanamadı!";
            }
			else
			{
				result.Message = "Ocsp Kontrolü sonucunda sertifika geçerli değil!";
			}

			return result;
		}

		#endregion

		private CertificateStatusInfo getStatus(BasicOCSPResponse ocspResponse)
		{
			CertificateStatusInfo csi = new CertificateStatusInfo();
			// The status is read through a parser over the re-encoded response and then decoded
			// into a typed CertStatus; anything neither good nor revoked becomes Unknown.
			OcspResponseParser parser = new OcspResponseParser(ocspResponse.Encode());

			CertStatus status = new CertStatus();
			status.Decode(parser.CertStatus.Encode());

			if (status.Type == CertStatusType.Good)
			{
				csi.Status = CertStatusType.Good;
			}
			else if (status.Type == CertStatusType.Revoked)
			{
				RevokedInfo ri = (RevokedInfo)status.Value;
				csi.RevocationTime = ri.RevocationTime.Value;
				csi.Status = CertStatusType.Revoked;
			}
			else
			{
				csi.Status = CertStatusType.Unknown;
			}

			return csi;
		}

		private Result check(BasicOCSPResponse basicOcspResponse, Certificate asnCertificate)
		{
			Result result = new Result(this);
			CertificateStatusInfo status = getStatus(basicOcspResponse);

			if (status.Status == CertStatusType.Good)
			{
				result.Message = "Ocsp cevabında sertifika durumu iyi.";
				// A Good status is accepted only if the first single response names this
				// certificate's serial; the count test runs first, so an empty list is never
				// indexed.
				if (basicOcspResponse.TbsResponseData.Responses.Count <= 0 ||
					basicOcspResponse.TbsResponseData.Responses[0].CertID.SerialNumber.Value != asnCertificate.TbsCertificate.SerialNumber.Value)
				{
					result.Code = ResultCode.Failed;
					result.Message = "Ocsp Cevabı Sertifika ile eşleştirilemedi!";
				}
			}
			else if (status.Status == CertStatusType.Revoked)
			{
				// Same rule as for revocation lists: a revocation after signing passes with an
				// Error-coded archiving note, and one at or before signing fails.
				if (time.ToUniversalTime() < status.RevocationTime.ToUniversalTime())
				{
					result.Message = "Ocsp cevabında sertifika durumu iptal edilmiş. İmzalama zamanı iptal zamanından daha önce.";
					result.AddInnerResult(new Result(this, "En kısa zamanda arşivleme işlemini yapmanız önerilir!", ResultCode.Error));
					result.Code = ResultCode.Success;
				}
				else
				{
					return result.ReturnFailed(string.Format("Sertifika {0} tarihinde iptal edilmiş, Ocsp cevabında yer alıyor!", 
						status.RevocationTime.ToLocalTime().ToString()));
				}
			}
			else
			{
				result.Message = "Sertifika durumun için ilgili Eshs de bilgi yer almıyor";
				// An Unknown status yields INTERNAL_ERROR rather than Failed, which process
				// reports as an incomplete check.
				result.Code = ResultCode.INTERNAL_ERROR;
				return result;
			}

			// A missing signer certificate fails the check even when the status was Good.
			CertificateInfo certInfo = ocspSignerCertificate(basicOcspResponse);
			if (certInfo == null)
			{
				return result.ReturnFailed("Ocsp imzacı sertifika bulunamadı!");
			}

			CertificateTypeAndInfo certificateToAdd = new CertificateTypeAndInfo(CertificateType.OcspSignerCertificate, certInfo);
			addCertificate(certificateToAdd);

			return result;
		}

		private CertificateInfo ocspSignerCertificate(BasicOCSPResponse basicOcspResponse)
		{
			// Only certificates embedded in the response are considered, so a response with none
			// has no signer.
			if (basicOcspResponse.Certs.Count == 0)
			{
				return null;
			}

			CertificateInfo certInfo = null;
			// The first embedded certificate whose extended key usage includes OCSP signing is
			// taken as the signer.
			ExtendedKeyUsageCheck usageCheck = new ExtendedKeyUsageCheck(ExtKeyUsageType.OCSPSigning);

			for (int i = 0; i < basicOcspResponse.Certs.Count; i++)
			{
				certInfo = new CertificateInfo(basicOcspResponse.Certs[i]);
				if (usageCheck.Process(certInfo).Code == ResultCode.Success)
				{
					return certInfo;
				}
			}

			return null;
		}

		void addResponseToStore(Asn1.X509.OCSPResponse response, CertificateInfo certInfo)
		{
			OcspStore store = new OcspStore(this.verifier);
			WelvirexConfig.CopyConfig(this, store);
			store.AddOcsp(certInfo,response.ResponseBytes.Response.Octet);
		}

	}
}
