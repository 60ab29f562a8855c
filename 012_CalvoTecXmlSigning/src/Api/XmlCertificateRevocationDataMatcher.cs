/*
 * Collects the CRLs and OCSP responses found for one certificate, dropping repeats by comparing
 * their encoded bytes. Callers keep a list of these objects, one per distinct certificate, built
 * through AddNew. The static GetAll methods then merge the certificates, CRLs and responses across
 * that list. IsChecked and IsSigningCertificate are flags that callers set and read.
 */
using System;
using System.Collections.Generic;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.XmlSigning.Api
{
    public class XmlCertificateRevocationDataMatcher
    {
        private CertificateInfo certificate;
        /// <summary>
        /// This is false unless it is set through the two-argument constructor or the property.
        /// </summary>
        private bool signingCertificate;
        private bool isChecked;

        /// <summary>
        /// Each list holds entries with distinct encodings, as long as items are added only through
        /// AddCrl and AddOcsp.
        /// </summary>
        private List<CertificateListLite> crls = new List<CertificateListLite>();
        private List<OCSPResponse> ocsps = new List<OCSPResponse>();

        public XmlCertificateRevocationDataMatcher(CertificateInfo certificate)
        {
            this.certificate = certificate;
        }

        public XmlCertificateRevocationDataMatcher(CertificateInfo certificate, bool signingCertificate)
        {
            this.certificate = certificate;
            this.signingCertificate = signingCertificate;
        }

        public CertificateInfo GetCertificate()
        {
            return certificate;
        }

        /// <summary>
        /// A duplicate is dropped silently, unlike AddOcsp, which reports it. The first CRL is
        /// stored without being encoded.
        /// </summary>
        public void AddCrl(CertificateListLite crl)
        {
            if (crls.Count == 0)
            {
                crls.Add(crl);
                return;
            }
            var crlBytes = crl.Encode();
            foreach (var crlListLite in crls)
            {
                if (Utils.AreEqual(crlBytes, crlListLite.Encode())) return;
            }
            crls.Add(crl);
        }

        /// <summary>
        /// Returns true when the response was stored and false when a response with identical
        /// encoded bytes was already held.
        /// </summary>
        public bool AddOcsp(OCSPResponse ocsp)
        {
            if (ocsps.Count == 0)
            {
                ocsps.Add(ocsp);
                return true;
            }
            var ocspEncoded = ocsp.Encode();
            foreach (var ocspResponse in ocsps)
            {
                if (Utils.AreEqual(ocspEncoded, ocspResponse.Encode())) return false;
            }
            ocsps.Add(ocsp);
            return true;
        }

        /// <summary>
        /// The live list is returned, so a caller's changes affect this matcher and bypass the
        /// duplicate check.
        /// </summary>
        public List<OCSPResponse> GetOscps()
        {
            return ocsps;
        }

        public List<CertificateListLite> GetCrls()
        {
            return crls;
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
        /// Returns null when a matcher with byte-identical certificate data is already in the list;
        /// otherwise it appends and returns the new matcher. The new matcher always starts with
        /// IsSigningCertificate false.
        /// </summary>
        public static XmlCertificateRevocationDataMatcher AddNew(
            List<XmlCertificateRevocationDataMatcher> matcherList, CertificateInfo certificate)
        {
            var newMatcher = new XmlCertificateRevocationDataMatcher(certificate);
            if (matcherList.Count != 0)
            {
                var newCertRawData = certificate.RawData;
                foreach (var matcher in matcherList)
                {
                    var currentCert = matcher.GetCertificate();
                    if (Utils.AreEqual(newCertRawData, currentCert.RawData))
                    {
                        return null;
                    }
                }
            }
            matcherList.Add(newMatcher);
            return newMatcher;
        }

        public bool HasRevocationData()
        {
            if (ocsps.Count > 0 || crls.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Duplicates here are judged by List.Contains, which uses OCSPResponse equality, while
        /// GetAllCrls compares encodings. Order follows the matchers, then each matcher's own list.
        /// </summary>
        public static List<OCSPResponse> GetAllOcspResponses(List<XmlCertificateRevocationDataMatcher> matcherList)
        {
            var allOcsps = new List<OCSPResponse>();
            foreach (var matcher in matcherList)
            {
                foreach (var ocspResponse in matcher.GetOscps())
                {
                    if (!allOcsps.Contains(ocspResponse))
                    {
                        allOcsps.Add(ocspResponse);
                    }
                }
            }
            return allOcsps;
        }

        public static List<CertificateListLite> GetAllCrls(List<XmlCertificateRevocationDataMatcher> matcherList)
        {
            var allCrls = new List<CertificateListLite>();
            foreach (var matcher in matcherList)
            {
                foreach (var crl in matcher.GetCrls())
                {
                    bool found = false;
                    foreach (var knownCrl in allCrls)
                    {
                        // Comparing base64 strings amounts to comparing the encoded bytes. Every
                        // new CRL is encoded against every kept one, so the work grows with the
                        // square of the count.
                        if (Convert.ToBase64String(knownCrl.Encode()).Equals(Convert.ToBase64String(crl.Encode())))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        allCrls.Add(crl);
                    }
                }
            }
            return allCrls;
        }

        /// <summary>
        /// Contains uses CertificateInfo equality. Lists built through AddNew already hold distinct
        /// raw data.
        /// </summary>
        public static List<CertificateInfo> GetAllCertificates(List<XmlCertificateRevocationDataMatcher> matcherList)
        {
            var allCertificates = new List<CertificateInfo>();
            foreach (var matcher in matcherList)
            {
                var cert = matcher.GetCertificate();
                if (!allCertificates.Contains(cert))
                {
                    allCertificates.Add(cert);
                }
            }
            return allCertificates;
        }
    }
}
