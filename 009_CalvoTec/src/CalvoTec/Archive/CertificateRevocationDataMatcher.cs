using System.Collections.Generic;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Archive
{
	/// <summary>
	/// Represents helper class that is used to matching concrete certificate and its certificate revocation data 
	/// (CRLs or OCSP response). Each certificate, that must be a part of validation data, has to be first passed trough this class.
	/// </summary>
	public class CertificateRevocationDataMatcher
	{
		/// <summary>
		/// Set only through the constructor; never replaced, so AddNew can compare against it for
		/// the life of the matcher.
		/// </summary>
		CertificateInfo certificate;
		bool signingCertificate;
		bool isChecked; // used by ArchiveManager. During archive validation it is set to true when signer's certificate is checked already
		List<CertificateListLite> crls = new List<CertificateListLite>();
		List<BasicOCSPResponse> ocsps = new List<BasicOCSPResponse>();



		public CertificateRevocationDataMatcher(CertificateInfo certificate)
		{
			this.certificate = certificate;
		}

		public CertificateRevocationDataMatcher(CertificateInfo certificate, bool signingCertificate)
		{
			this.certificate = certificate;
			this.signingCertificate = signingCertificate;
		}

		/// <summary>
		/// Gets certificate
		/// </summary>
		/// <returns>Certificate</returns>
		public CertificateInfo GetCertificate()
		{
			return this.certificate;
		}


		/// <summary>
		/// Adds Crl to the matcher. Method checks if the CRL is already contained in the list.
		/// </summary>
		/// <param name="crl">Crl</param>
		public void AddCrl(CertificateListLite crl)
		{
			// An empty list cannot hold a duplicate, so the first CRL is stored without encoding
			// it.
			if (crls.Count == 0)
			{
				this.crls.Add(crl);
				return;
			}
			// Duplicates are found by comparing encoded bytes, not object references, so two
			// separately parsed copies of one CRL count as the same.
			byte[] data = crl.Encode();

			foreach (CertificateListLite item in this.crls)
			{
				// A match drops the new CRL silently; the caller cannot tell whether it was added.
				if (Utils.AreEqual(data, item.Encode()))
				{
					return;
				}

			}
			this.crls.Add(crl);
		}

		/// <summary>
		/// Adds Ocsp response to the matcher. Method checks if the there is not already contained same OCSP response.
		/// </summary>
		/// <param name="ocsp">Ocsp response</param>
		/// <returns></returns>
		public bool AddOcsp(BasicOCSPResponse ocsp)
		{
			// Unlike AddCrl, this reports the outcome: true when stored, false when an identical
			// encoding was already present.
			if (ocsps.Count == 0)
			{
				ocsps.Add(ocsp);
				return true;
			}
			byte[] data = ocsp.Encode();

			foreach (BasicOCSPResponse item in this.ocsps)
			{

				if (Utils.AreEqual(data, item.Encode()))
				{
					return false;
				}
			}
			ocsps.Add(ocsp);
			return true;
		}

		/// <summary>
		/// Gets all Ocsps represented by the CertificationRevocationDataMatcher
		/// </summary>
		/// <returns>List of BasicOCSPResponse</returns>
		public List<BasicOCSPResponse> GetOscps()
		{
			// Returns the live list, so changes made by the caller bypass the duplicate check.
			return ocsps;
		}

		/// <summary>
		/// Gets all Crls represented by the CertificationRevocationDataMatcher
		/// </summary>
		/// <returns>List of CertificateListLite (Crl)</returns>
		public List<CertificateListLite> GetCrls()
		{
			return crls;
		}

		/// <summary>
		/// Adds new instance of CertificationRevocationDataMatcher into the list. Method checks if the there is not already contained instance 
		/// with the same CertificateInfo instance.
		/// </summary>
		/// <param name="matcherList">List of CertificationRevocationDataMatcher</param>
		/// <param name="certificate">Certificate that is used to match revocation data</param>
		/// <returns>New instance or null if the list contains instance already</returns>
		public static CertificateRevocationDataMatcher AddNew(List<CertificateRevocationDataMatcher> matcherList, CertificateInfo certificate)
		{
			// The matcher is built before the duplicate check and is discarded if a match is
			// found.
			CertificateRevocationDataMatcher matcher = new CertificateRevocationDataMatcher(certificate);
			if (matcherList.Count == 0)
			{
				matcherList.Add(matcher);
			}
			else
			{
				// Certificates are matched on raw bytes, so identical certificates from different
				// sources map to one matcher.
				byte[] certData = certificate.RawData;
				foreach (CertificateRevocationDataMatcher item in matcherList)
				{
					CertificateInfo cert = item.GetCertificate();
					if (Utils.AreEqual(certData, cert.RawData))
						// matcher with this certificate already exists
						return null;
				}
				matcherList.Add(matcher);
			}

			return matcher;
		}

		public bool IsChecked
		{
			get { return isChecked; }
			set { isChecked = value; }
		}

		public bool IsSigningCertificate
		{
			get { return signingCertificate; }
			set { signingCertificate = value; }
		}

		/// <summary>
		/// Checks if CertificateRevocationDataMatcher contains at least one OCSP response or CRL
		/// </summary>
		/// <returns>True if at least one OCSP response or CRL is contained else false</returns>
		public bool HasRevocationData()
		{
			// Having one kind of evidence is enough; both CRLs and OCSP responses are not
			// required.
			if (this.ocsps.Count > 0 || this.crls.Count > 0)
				return true;
			else
				return false;
		}

	}
}
