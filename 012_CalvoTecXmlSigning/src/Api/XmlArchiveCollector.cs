/*
 * Gathers revocation evidence (OCSP responses and CRLs) for a certificate, its root chain and any
 * OCSP responder certificates met along the way, storing it in a caller-supplied list of matchers.
 * FillValues seeds the list and walks it by index, so that entries appended by handleOcspResponse
 * are processed in the same pass. OCSP data is fetched over HTTP from the certificate's Authority
 * Information Access URLs plus a looked-up revocation point. CRLs come either from a web service
 * or by direct download from the CRL Distribution Points, depending on Config. Failure to find
 * required data is reported by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Parsing;
using ZalneRio.Temp;
using CalvoTec.Crl;
using CalvoTec.Crl.WebService;
using CalvoTec.Validation.Root;

namespace CalvoTec.XmlSigning.Api
{
	public class XmlArchiveCollector : IConfigurable
	{
		private WelvirexConfig config;
		/// <summary>
		/// Falls back to WelvirexConfig.DefaultConfig while the field is null, which is the case
		/// after the parameterless constructor.
		/// </summary>
		public WelvirexConfig Config
		{
			get { return config ?? WelvirexConfig.DefaultConfig; }
			set { config = value; }
		}

		public XmlArchiveCollector(WelvirexConfig config)
		{
			this.config = config;
		}

		public XmlArchiveCollector() { }

		/// <summary>
		/// Appends to matcherList rather than replacing it, so matchers already present are kept
		/// and also processed.
		/// </summary>
		public void FillValues(CertificateInfo certificate, DateTime controlTime, List<XmlCertificateRevocationDataMatcher> matcherList, bool useOCSP, bool useCRL)
		{
			matcherList.Add(new XmlCertificateRevocationDataMatcher(certificate, true));
			foreach (var cert in RootStore.GetRootCertChain(certificate))
			{
				matcherList.Add(new XmlCertificateRevocationDataMatcher(cert));
			}

			// An index loop is used because handleOcspResponse appends matchers to matcherList
			// during iteration; Count is re-read each pass so those new entries are visited too.
			for (int i = 0; i < matcherList.Count; i++)
			{
				XmlCertificateRevocationDataMatcher matcher = matcherList[i];
				if (!matcher.IsChecked)
				{
					CertificateInfo cert = matcher.GetCertificate();
					// Roots are skipped unless they publish OCSP or CRL locations, as are OCSP
					// signing certificates marked no-check; skipped matchers stay unchecked and
					// get no data.
					if ((!cert.IsRoot && (!cert.IsOCSPSigningCertificate || !cert.OcspNoCheck)) || (cert.OCSPAddresses != null && cert.OCSPAddresses.Length >= 1)
					 || (cert.CRLDistributionPoints != null && cert.CRLDistributionPoints.Length >= 1))
					{
						if (useOCSP)
						{
							OCSPResponse ocspResponse = getOcspResponse(cert, controlTime, 0);
							if (ocspResponse != null)
							{
								handleOcspResponse(ocspResponse, matcher, matcherList);
								// On OCSP success control moves straight to the next matcher, so
								// the CRL step is not run for this one.
								continue;
							}
							if (!useCRL)
								throw new Exception("Could Not Find Revocation Data For '" + cert.GetSubjectName(NameType.CN) + "' (OCSP)");
						}
						if (useCRL)
						{
							CertificateListLite crl = getCrl(cert, controlTime, matcher.IsSigningCertificate);
							if (crl == null)
								throw new Exception("Could Not Find Revocation Data For '" + cert.GetSubjectName(NameType.CN) + "' (CRL)");
							matcher.AddCrl(crl);
						}
						matcher.IsChecked = true;
					}
				}
			}


		}

		private OCSPResponse getOcspResponse(CertificateInfo certInf, DateTime controlTime, int tryCount)
		{
			// With tryCount starting at 0, at most 11 fetches are made before giving up with null.
			if (tryCount > 10) return null;

			byte[] rawResponse = getOcspData(certInf);
			if (rawResponse == null) return null;

			OCSPResponse ocspResponse = new OCSPResponse();
			ocspResponse.Decode(rawResponse);

			if (ocspResponse.ResponseStatus.Status != OCSPResponseStatusFlags.successful)
				return null;

			BasicOCSPResponse basicOcspResponse = new BasicOCSPResponse();
			basicOcspResponse.Decode(ocspResponse.ResponseBytes.Response.Octet);
			// A response produced before controlTime is fetched again in the hope of a newer one.
			// For example, with controlTime 10:00 UTC, a response produced at 09:59 triggers a
			// refetch, one at 10:30 is accepted, and one at 11:30 is rejected by the check below.
			if (basicOcspResponse.TbsResponseData.ProducedAt.Value.ToUniversalTime() < controlTime.ToUniversalTime())
				return getOcspResponse(certInf, controlTime, tryCount + 1);
			if (basicOcspResponse.TbsResponseData.ProducedAt.Value.ToUniversalTime() > controlTime.ToUniversalTime().AddHours(1))
				return null;

			return ocspResponse;
		}

		private byte[] getOcspData(CertificateInfo certInfo)
		{
			List<string> urlList = new List<string>();

			Certificate cert = certInfo.ToAsnCertificate();
			// 1.3.6.1.5.5.7.1.1 is the Authority Information Access extension; its URLs are tried
			// before the looked-up revocation point.
			Extension ext = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");

			if (ext != null)
			{
				AuthorityInfoAccessSyntax aia = new AuthorityInfoAccessSyntax();
				aia.Decode(ext.ExtnValue.Octet);
				AuthorityInfoAccessParser parser = new AuthorityInfoAccessParser(aia);
				if (parser.AuthorityInfoAccessAddresses.Length != 0)
					urlList.AddRange(parser.AuthorityInfoAccessAddresses);
			}

			// The revocation point is looked up by the common name of the issuer, not of the
			// certificate itself.
			string subject = new NameParser(cert.TbsCertificate.Issuer).GetString("2.5.4.3")[0];
			string revocationInfo = new RevocationPoint().FindRevocationInfo(subject, ZalneRio.RevocationType.OCSP);

			if (revocationInfo != null)
				urlList.Add(revocationInfo);

			OcspRequestBuilder builder = new OcspRequestBuilder();
			builder.Certificate = cert;
			byte[] request = builder.BuildRequest();

			OcspHttpRequestSender sender = new OcspHttpRequestSender();

			// Copies this collector's configuration onto the sender before any request is made.
			WelvirexConfig.CopyConfig(this, sender);

			((IRequestSender)sender).RequestBytes = request;

			// The same request bytes are sent to each URL in turn; the first successful send ends
			// the search.
			foreach (string url in urlList)
			{
				sender.Url = url;
				if (((IRequestSender)sender).SendRequest())
				{
					try
					{
						return ((IRequestSender)sender).ResponseBytes;
					}
					catch { }
				}
			}

			return null;
		}

		private void handleOcspResponse(OCSPResponse ocspResponse, XmlCertificateRevocationDataMatcher matcher, List<XmlCertificateRevocationDataMatcher> matcherList)
		{
			// If the matcher does not accept the response, nothing else is done: the signer is
			// neither registered nor checked.
			if (!matcher.AddOcsp(ocspResponse))
				return;
			BasicOCSPResponse basicOcspResponse = new BasicOCSPResponse();
			basicOcspResponse.Decode(ocspResponse.ResponseBytes.Response.Octet);

			CertificateInfo signerCertificate = getOcspSignerCertificate(basicOcspResponse);

			if (signerCertificate == null)
				throw new Exception("Could Not Find Signer Certificate For OCSP!");

			// A null result ends processing here, so no CRL or chain entries are added for that
			// signer.
			XmlCertificateRevocationDataMatcher certMatcher = XmlCertificateRevocationDataMatcher.AddNew(matcherList, signerCertificate);
			if (certMatcher == null)
				return;

			if (signerCertificate.OcspNoCheck)
				return;

			// The signer's CRL is matched against the response's production time, not the caller's
			// control time.
			CertificateListLite crl = getCrl(signerCertificate, basicOcspResponse.TbsResponseData.ProducedAt.Value, false);
			if (crl == null) throw new Exception("Could Not Find Revocation Data For OCSP Certificate");
			certMatcher.AddCrl(crl);

			// Chain certificates added here have not been checked yet; FillValues' index loop
			// reaches them later.
			var list = RootStore.GetRootCertChain(signerCertificate);
			foreach (var cert in list)
				XmlCertificateRevocationDataMatcher.AddNew(matcherList, cert);

			certMatcher.IsChecked = true;
		}

		private CertificateInfo getOcspSignerCertificate(BasicOCSPResponse basicOcspResponse)
		{
			// Only certificates embedded in the response are searched; the first one with OCSP
			// signing usage wins.
			if (basicOcspResponse.Certs.Count == 0) return null;

			for (int i = 0; i < basicOcspResponse.Certs.Count; i++)
			{
				CertificateInfo certInfo = new CertificateInfo(basicOcspResponse.Certs[i]);
				if (certInfo.IsOCSPSigningCertificate) return certInfo;
			}
			return null;
		}

		private CertificateListLite getCrl(CertificateInfo certInf, DateTime signingTime, bool isSigningCert)
		{
			List<CertificateListLite> crlList = null;
			// The Offline option selects the web service; otherwise the CRL is downloaded from the
			// certificate's own distribution points.
			if (Config.CrlCheckOptions.Contains(CrlCheckOption.Offline))
				crlList = getCrlOffline(certInf, signingTime);
			else
			{
				crlList = getCrlOnline(certInf);
			}

			if (crlList == null)
				return null;

			if (!certInf.IsSubOrMainRoot)
			{
				// Both bounds are strict. For example, a CRL with thisUpdate 1 Jan and nextUpdate
				// 8 Jan covers a signing time of 3 Jan, but not exactly 1 Jan or 8 Jan.
				foreach (CertificateListLite crl in crlList)
					if (crl.TbsCertList.ThisUpdate.Value.ToUniversalTime() < signingTime.ToUniversalTime())
						if (crl.TbsCertList.NextUpdate.Value.ToUniversalTime() > signingTime.ToUniversalTime())
							return crl;
			}
			else
			{
				foreach (CertificateListLite crl in crlList)
					if (crl.TbsCertList.ThisUpdate.Value.ToUniversalTime() < signingTime.ToUniversalTime())
						if (crl.TbsCertList.NextUpdate.Value.ToUniversalTime() > signingTime.ToUniversalTime())
							return crl;
			}

			return null;
		}

		private List<CertificateListLite> getCrlOnline(CertificateInfo certInf)
		{
			byte[] crlFile = downloadCRLFile(certInf);
			if (crlFile == null) return null;
			CertificateListLite crlAsn = new CertificateListLite();
			crlAsn.Decode(crlFile);

			return new List<CertificateListLite>() { crlAsn };
		}

		private List<CertificateListLite> getCrlOffline(CertificateInfo certInf, DateTime signingTime)
		{
			byte[][] crls = null;
			using (CrlService ws = new CrlService())
			{
				ws.Url = Config.CrlWebServiceUrl;
				// The service receives the raw certificate and the signing time and may return
				// several CRLs or null entries.
				crls = ws.GetCrls(certInf.RawData, signingTime);
			}

			if (crls == null) return null;

			List<CertificateListLite> certificateLists = new List<CertificateListLite>();
			foreach (byte[] raw in crls)
			{
				// Null entries are skipped, so an all-null answer yields an empty list and getCrl
				// then returns null.
				if (raw != null)
				{
					CertificateListLite crlAsn = new CertificateListLite();
					crlAsn.Decode(raw);
					certificateLists.Add(crlAsn);
				}
			}

			return certificateLists;
		}

		private byte[] downloadCRLFile(CertificateInfo certInfo)
		{
			Certificate cert = certInfo.ToAsnCertificate();
			Extension ext = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.31");
			if (ext == null) return null;

			CRLDistributionPoints crlDistPoints = new CRLDistributionPoints();
			crlDistPoints.Decode(ext.ExtnValue.Octet);

			byte[] rawData = null;
			List<string> urls = getCrlUrls(crlDistPoints);
			IWebProxy proxy = Config.GetCrlProxy();
			// URLs are tried in distribution-point order through the configured proxy, and the
			// first non-null download is returned.
			foreach (string url in urls)
			{
				rawData = ZalneRio.Utils.DownloadFrom(url, proxy);
				if (rawData != null) return rawData;
			}

			return null;
		}

		private List<string> getCrlUrls(CRLDistributionPoints crlDistributionPoints)
		{
			List<string> list = new List<string>();

			foreach (DistributionPoint distPoint in crlDistributionPoints)
			{
				// Each distribution point can contribute several names, and all of them are
				// flattened into one list.
				string[] parsedUrls = new DistributionPointParser(distPoint).DistributionPointName;
				list.AddRange(parsedUrls);
			}

			return list;
		}
	}
}
