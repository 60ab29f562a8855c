/*
 * Gathers revocation data (OCSP responses and CRLs) for a certificate and every issuer up to a
 * root, then writes certificates and revocation data into a signature as unsigned attributes.
 * FillValues seeds a caller-owned list of matchers and walks it by index, so matchers appended
 * during the walk (OCSP signer certificates and their issuers) are processed in the same pass.
 * Each matcher is tried with OCSP first when allowed and falls back to a CRL, and an exception is
 * thrown when neither yields data. InsertValues is meant to run afterwards on the same list.
 * Configuration falls back to the default config whenever none is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using BelmeTo.X509;
using BelmeTo.ESF;
using Welvirex.Asn1Utils;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.OCSP;
using CalvoTec.Crl;
using CalvoTec.Validation.Root;
using BelmeTo.Extras;
using ZalneRio.Parsing;

namespace CalvoTec.Archive
{
    public class ArchiveCollector : IConfigurable
    {
        #region Variable Declaration

        /// <summary>
        /// Backing field for Config; null means the default configuration is used.
        /// </summary>
        private WelvirexConfig _config;

        public WelvirexConfig Config
        {
            // Because null maps to DefaultConfig, the parameterless constructor, passing null to
            // the other constructor and assigning null later all give the default configuration.
            get { return _config == null ? WelvirexConfig.DefaultConfig : _config; }
            set { _config = value; }
        }

        #endregion
        
        #region Constructors

        public ArchiveCollector(WelvirexConfig config)
        {
            _config = config;
        }

        public ArchiveCollector()
        {

        }

        #endregion

        /// <summary>
        /// Appends to matcherList and resolves its entries in place. If both useOCSP and useCRL are
        /// false, every non-skipped matcher is marked checked without any revocation data.
        /// </summary>
        public void FillValues(CertificateInfo certificate, DateTime controlTime, List<CertificateRevocationDataMatcher> matcherList, bool useOCSP, bool useCRL)
        {
            // The certificate under test goes in first, built with the flag set to true.
            matcherList.Add(new CertificateRevocationDataMatcher(certificate, true));

            // Issuers are added from the direct issuer up to the root. The chain is empty when the
            // certificate is itself a root, and GetRootChain throws if an issuer cannot be found.
            foreach (var certInfo in GetRootChain(certificate))
            {
                matcherList.Add(new CertificateRevocationDataMatcher(certInfo));
            }

            // Count is read on every iteration because handleOcspResponse can append matchers
            // while the loop runs. A foreach would throw on that modification.
            for (int i = 0; i < matcherList.Count; i++)
            {
                CertificateRevocationDataMatcher matcher = matcherList[i];

                // Skips matchers already resolved, such as OCSP signer certificates whose CRL was
                // attached inside handleOcspResponse.
                if (matcher.IsChecked)
                {
                    continue;
                }

                CertificateInfo certificateInfo = matcher.GetCertificate();

                if (certificateInfo.IsRoot)
                {
                    // Never needed
                    continue;
                }

                if (certificateInfo.IsOCSPSigningCertificate && certificateInfo.OcspNoCheck)
                {
                    // Not needed
                    continue;
                }

                if (useOCSP)
                {
                    // Starts the retry counter at 0.
                    BasicOCSPResponse ocsp = getOcspResponse(certificateInfo, controlTime, 0);

                    if (ocsp != null)
                    {
                        handleOcspResponse(ocsp, matcher, matcherList);

                        // A usable OCSP response ends handling of this matcher before any CRL
                        // lookup or the IsChecked assignment below.
                        continue;
                    }

                    // With OCSP enabled but CRL disabled, a failed OCSP lookup is fatal. The
                    // message names the certificate's common name.
                    if (!useCRL)
                    {
                        throw new Exception("Could Not Find Revocation Data For '" + certificateInfo.GetSubjectName(NameType.CommonName) + "' (OCSP)");
                    }
                }

                if (useCRL)
                {
                    CertificateListLite crl = getCrl(certificateInfo, controlTime, matcher.IsSigningCertificate);

                    // No CRL valid at controlTime is fatal, whichever source was queried.
                    if (crl == null)
                    {
                        throw new Exception("Could Not Find Revocation Data For '" + certificateInfo.GetSubjectName(NameType.CommonName) + "' (CRL)");
                    }

                    matcher.AddCrl(crl);
                }

                matcher.IsChecked = true;
            }
        }

        /// <summary>
        /// Helpers run in a fixed order, and each adds one unsigned attribute to signatureInfo:
        /// certificate refs, revocation refs, certificate values, then revocation values.
        /// </summary>
        public void InsertValues(SignatureInfo signatureInfo, List<CertificateRevocationDataMatcher> matcherList)
        {
            addCertificateReferences(signatureInfo, matcherList);
            addRevocationReferences(signatureInfo, matcherList);
            addCertificateValues(signatureInfo, matcherList);
            addRevocationValues(signatureInfo, matcherList);
        }

        /// <summary>
        /// Accepts a response only if producedAt lies within [controlTime, controlTime + 1 hour],
        /// compared in UTC. Example: controlTime 12:00, producedAt 11:59 triggers a fresh fetch;
        /// 12:30 is accepted; 13:01 returns null. tryCount values 0 through 10 allow up to eleven
        /// fetches.
        /// </summary>
        private BasicOCSPResponse getOcspResponse(CertificateInfo certInf, DateTime controlTime, int tryCount)
        {
            if (tryCount > 10)
            {
                return null;
            }

            // Null here means no URL gave a successful OCSP answer.
            byte[] basicOcspResponseData = getOcspData(certInf);

            if (basicOcspResponseData == null)
            {
                return null;
            }

            var basicResponse = new BasicOCSPResponse();
            basicResponse.Decode(basicOcspResponseData);

            if (basicResponse.TbsResponseData.ProducedAt.Value.ToUniversalTime() < controlTime.ToUniversalTime())
            {
                // A response older than controlTime is refetched, in case the responder returns a
                // newer one on the next call.
                return getOcspResponse(certInf, controlTime, tryCount + 1);
            }

            if (basicResponse.TbsResponseData.ProducedAt.Value.ToUniversalTime() > controlTime.ToUniversalTime().AddHours(1))
            {
                return null;
            }

            return basicResponse;
        }

        /// <summary>
        /// Collects responder URLs from the authorityInfoAccess extension, then appends one looked
        /// up by the issuer's common name. It returns the inner response bytes from the first URL
        /// that answers with status successful.
        /// </summary>
        private byte[] getOcspData(CertificateInfo certInfo)
        {
            var cert = certInfo.ToAsnCertificate();
            List<string> urls = new List<string>();

            var extension = Asn1.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");

            if (extension != null)
            {
                var authorityInfoAccessSyntax = new AuthorityInfoAccessSyntax();

                authorityInfoAccessSyntax.Decode(extension.ExtnValue.Octet);

                var authorityInfoAccessParser = new AuthorityInfoAccessParser(authorityInfoAccessSyntax);
                
                if (authorityInfoAccessParser.AuthorityInfoAccessAddresses.Length != 0) 
                {
                    urls.AddRange(authorityInfoAccessParser.AuthorityInfoAccessAddresses);
                }
            }

            var parser = new NameParser(cert.TbsCertificate.Issuer);
            string issuerName = parser.GetString("2.5.4.3")[0];
            RevocationPoint revocationPoint = new RevocationPoint();

            string url = revocationPoint.FindRevocationInfo(issuerName, RevocationType.OCSP);

            if (url != null)
            {
                urls.Add(url);
            }

            OcspRequestBuilder ocspRequestBuilder = new OcspRequestBuilder
            {
                Certificate = cert
            };
            var requestBytes = ocspRequestBuilder.BuildRequest();

            OcspHttpRequestSender sender = new OcspHttpRequestSender();

            // Copies this collector's configuration onto the sender before any request is made.
            WelvirexConfig.CopyConfig(this, sender);

            // The same encoded request is sent to every URL in turn.
            sender.RequestBytes = requestBytes;

            OCSPResponse response = null;

            foreach (var ocspUrl in urls)
            {
                sender.Url = ocspUrl;

                try
                {
                    if (sender.SendRequest())
                    {
                        response = new OCSPResponse();

                        response.Decode(sender.ResponseBytes);

                        // Any non-successful status falls through to the next URL, and null is
                        // returned if none succeeds.
                        if (response.ResponseStatus.Status == OCSPResponseStatusFlags.successful)
                        {
                            return response.ResponseBytes.Response.Octet;
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            return null;
        }

        /// <summary>
        /// Attaches the OCSP response to the matcher, then makes sure the responder's own
        /// certificate is also covered. The signer gets a CRL and its issuer chain is queued in
        /// matcherList for the main loop.
        /// </summary>
        private void handleOcspResponse(BasicOCSPResponse ocspResponse, CertificateRevocationDataMatcher matcher, List<CertificateRevocationDataMatcher> matcherList)
        {
            if (!matcher.AddOcsp(ocspResponse))
            {
                return;
            }

            CertificateInfo ocspSignCertificate = getOcspSignerCertificate(ocspResponse);

            if (ocspSignCertificate == null)
            {
                // A response with no embedded certificate passing the OCSP-signing check is
                // treated as an error.
                throw new Exception("Could Not Find Signer Certificate For OCSP!");
            }

            var signer = CertificateRevocationDataMatcher.AddNew(matcherList, ocspSignCertificate);
            
            // A null from AddNew ends handling here, with no CRL lookup for the signer.
            if (signer == null)
            {
                return;
            }

            // A signer marked OcspNoCheck gets no revocation data.
            if (ocspSignCertificate.OcspNoCheck)
            {
                return;
            }

            // The signer's CRL is checked against the response's producedAt time, not the caller's
            // controlTime.
            var crl = getCrl(ocspSignCertificate, ocspResponse.TbsResponseData.ProducedAt.Value, false);

            if (crl == null)
            {
                throw new Exception("Could Not Find Revocation Data For OCSP Certificate");
            }

            signer.AddCrl(crl);

            // Issuers of the signer are appended so the outer loop in FillValues resolves them
            // later.
            foreach (var certInfo in GetRootChain(ocspSignCertificate))
            {
                CertificateRevocationDataMatcher.AddNew(matcherList, certInfo);
            }

            // Marking the signer checked keeps the outer loop from fetching its revocation data a
            // second time.
            signer.IsChecked = true;
        }

        /// <summary>
        /// Returns the first embedded certificate that passes the OCSP-signing extended key usage
        /// check. Returns null when there are no certificates or none passes.
        /// </summary>
        private CertificateInfo getOcspSignerCertificate(BasicOCSPResponse basicOcspResponse)
        {
            if (basicOcspResponse.Certs.Count == 0)
            {
                return null;
            }

            CertificateInfo certInfo = null;

            ExtendedKeyUsageCheck check = new ExtendedKeyUsageCheck(ExtKeyUsageType.OCSPSigning);

            for (int i = 0; i < basicOcspResponse.Certs.Count; i++)
            {
                certInfo = new CertificateInfo(basicOcspResponse.Certs[i]);
                if (check.Process(certInfo).Code == ResultCode.OK)
                {
                    return certInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// The source is chosen by the OFFLINE option. The first CRL with ThisUpdate &lt;
        /// signingTime &lt; NextUpdate (strict, in UTC) is returned. Example: ThisUpdate 10:00,
        /// NextUpdate 18:00, signingTime 12:00 returns it; signingTime exactly 10:00 does not. Both
        /// branches apply the same test.
        /// </summary>
        private CertificateListLite getCrl(CertificateInfo certInf, DateTime signingTime, bool isSigningCert)
        {
            List<CertificateListLite> crls = null;

            if (Config.CrlCheckOptions.Contains(CrlCheckOption.OFFLINE))
            {
                crls = getCrlOffline(certInf, signingTime);
            }
            else
            {
                crls = getCrlOnline(certInf);
            }

            if (crls == null)
            {
                return null;
            }

            if (!certInf.IsSubOrMainRoot)
            {
                foreach (var crl in crls)
                {
                    if (crl.TbsCertList.ThisUpdate.Value.ToUniversalTime() < signingTime.ToUniversalTime())
                    {
                        if (crl.TbsCertList.NextUpdate.Value.ToUniversalTime() > signingTime.ToUniversalTime())
                        {
                            return crl;
                        }
                    }
                }
            }
            else
            {
                foreach (var crl in crls)
                {
                    if (crl.TbsCertList.ThisUpdate.Value.ToUniversalTime() < signingTime.ToUniversalTime())
                    {
                        if (crl.TbsCertList.NextUpdate.Value.ToUniversalTime() > signingTime.ToUniversalTime())
                        {
                            return crl;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Yields at most one CRL: the first one downloadable from the certificate's distribution
        /// points.
        /// </summary>
        private List<CertificateListLite> getCrlOnline(CertificateInfo certInf)
        {
            var crlData = downloadCRLFile(certInf);

            if (crlData == null)
            {
                return null;
            }

            var crl = new CertificateListLite();

            crl.Decode(crlData);

            var crlList = new List<CertificateListLite>();

            crlList.Add(crl);

            return crlList;
        }

        /// <summary>
        /// Asks the configured CRL web service for CRLs matching the certificate's raw bytes and
        /// the signing time.
        /// </summary>
        private List<CertificateListLite> getCrlOffline(CertificateInfo certInf, DateTime signingTime)
        {
            byte[][] crlArray = null;

            // The using block disposes the service client once the call returns or throws.
            using (CalvoTec.Crl.WebService.CrlService crlService = new CalvoTec.Crl.WebService.CrlService())
            {
                crlService.Url = Config.CrlWebServiceUrl;

                crlArray = crlService.GetCrls(certInf.RawData, signingTime);
            }

            if (crlArray == null)
            {
                return null;
            }

            var crlList = new List<CertificateListLite>();

            foreach (var crlData in crlArray)
            {
                // Null entries in the returned array are skipped, not decoded.
                if (crlData != null)
                {
                    var crl = new CertificateListLite();

                    crl.Decode(crlData);

                    crlList.Add(crl);
                }
            }

            return crlList;
        }

        private byte[] downloadCRLFile(CertificateInfo certInfo)
        {
            var cert = certInfo.ToAsnCertificate();

            var extension = Asn1.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.31");

            if (extension == null)
            {
                return null;
            }

            var crlDePoints = new CRLDistributionPoints();

            crlDePoints.Decode(extension.ExtnValue.Octet);

            byte[] crl = null;

            var urlList = getCrlUrls(crlDePoints);

            IWebProxy proxy = Config.GetCrlProxy();
            
            foreach (var url in urlList)
            {
                crl = Utils.DownloadFrom(url, proxy);

                if (crl != null)
                {
                    return crl;
                }
            }

            return null;
        }

        /// <summary>
        /// Flattens the names of all distribution points into one list, keeping their order.
        /// </summary>
        private List<string> getCrlUrls(CRLDistributionPoints crlDistributionPoints)
        {
            var urls = new List<string>();

            foreach (var distributionPoint in crlDistributionPoints)
            {
                string[] urlArray = new DistributionPointParser(distributionPoint).DistributionPointName;

                urls.AddRange(urlArray);
            }

            return urls;
        }

        /// <summary>
        /// Adds one reference per matcher, built from the certificate's raw bytes, in list order.
        /// The matcher flagged IsSigningCertificate is left out.
        /// </summary>
        private void addCertificateReferences(SignatureInfo si, List<CertificateRevocationDataMatcher> matcherList)
        {
            var completeCertificateRefs = new CompleteCertificateRefs();

            foreach (var matcher in matcherList)
            {
                if (matcher.IsSigningCertificate)
                {
                    continue;
                }

                completeCertificateRefs.Add(ArchiveFactory<OtherCertID>.CreateData(matcher.GetCertificate().RawData));
            }

            si.AddUnsignedAttribute(new CompleteCertificateRefsAttr(completeCertificateRefs).ToAsnAttribute());
        }

        /// <summary>
        /// Uses the same skip rule and order as addCertificateReferences, so certificate values
        /// line up with certificate refs by position.
        /// </summary>
        private void addCertificateValues(SignatureInfo si, List<CertificateRevocationDataMatcher> matcherList)
        {
            var certificateValues = new CertificateValues();

            foreach (var matcher in matcherList)
            {
                if (matcher.IsSigningCertificate)
                {
                    continue;
                }

                certificateValues.Add(matcher.GetCertificate().ToAsnCertificate());
            }

            si.AddUnsignedAttribute(new CertificateValuesAttr(certificateValues).ToAsnAttribute());
        }

        /// <summary>
        /// Unlike the certificate helpers, this adds one CrlOcspRef for every matcher, including
        /// the signing one. Roots get an empty ref, and a matcher without revocation data gets a
        /// ref holding a single empty OcspResponsesID.
        /// </summary>
        private void addRevocationReferences(SignatureInfo si, List<CertificateRevocationDataMatcher> matcherList)
        {
            var completeRevocationRefs = new CompleteRevocationRefs();

            foreach (var matcher in matcherList)
            {
                var crlOcspRef = new CrlOcspRef();

                if (matcher.GetCertificate().IsRoot)
                {
                    completeRevocationRefs.Add(crlOcspRef);
                    continue;
                }

                if (matcher.HasRevocationData())
                {
                    foreach (BasicOCSPResponse basicOcspResponse in matcher.GetOscps())
                    {
                        OcspResponsesID ocspResponsesID = ArchiveFactory<OcspResponsesID>.CreateData(basicOcspResponse.Encode());

                        crlOcspRef.Ocspids.OcspResponses.Add(ocspResponsesID);
                    }

                    foreach (var certificateInfo in matcher.GetCrls())
                    {
                        CrlValidatedID crlValidatedId = ArchiveFactory<CrlValidatedID>.CreateData(certificateInfo.Encode());

                        crlOcspRef.Crlids.Crls.Add(crlValidatedId);
                    }
                }
                else
                {
                    crlOcspRef.Ocspids.OcspResponses.Add(new OcspResponsesID());
                }

                completeRevocationRefs.Add(crlOcspRef);
            }

            si.AddUnsignedAttribute(new CompleteRevocationRefsAttr(completeRevocationRefs).ToAsnAttribute());
        }

        /// <summary>
        /// Adds every OCSP response and CRL held by every matcher, with no placeholder entries for
        /// roots or for matchers without data.
        /// </summary>
        private void addRevocationValues(SignatureInfo si, List<CertificateRevocationDataMatcher> matcherList)
        {
            var revocationValues = new RevocationValues();

            foreach (var matcher in matcherList)
            {
                foreach (BasicOCSPResponse basicOcspResponse in matcher.GetOscps())
                {
                    revocationValues.OcspVals.Add(basicOcspResponse);
                }

                foreach (CertificateListLite certificateListLite in matcher.GetCrls())
                {
                    var certificateList = new CertificateList();

                    // Converts the lite CRL into a full CertificateList by encoding it and
                    // decoding the bytes.
                    certificateList.Decode(certificateListLite.Encode());

                    revocationValues.CrlVals.Add(certificateList);
                }
            }

            si.AddUnsignedAttribute(new RevocationValuesAttr(revocationValues).ToAsnAttribute());
        }

        #region Find Root Chain

        /// <summary>
        /// Walks issuer links from cert to a root. The root is included as the last element, and
        /// cert itself is left out. Example: leaf → intermediate → root yields [intermediate,
        /// root].
        /// </summary>
        private List<CertificateInfo> GetRootChain(CertificateInfo cert)
        {
            List<CertificateInfo> chain = new List<CertificateInfo>();

            if (cert.IsRoot)
            {
                return chain;
            }

            CertificateInfo certInfo = cert;

            do
            {
                if (Config.DownloadESHSCert)
                {
                    // With DownloadESHSCert set, the issuer is downloaded through the certificate
                    // proxy first, and the RootStore is used only if that returns null.
                    CertificateInfo issuer = certInfo.DownloadIssuerCert(Config.GetCertProxy());

                    if (issuer == null)
                    {
                        issuer = RootStore.GetIssuerCert(certInfo);
                    }

                    certInfo = issuer;
                }
                else
                {
                    certInfo = RootStore.GetIssuerCert(certInfo);
                }

                if (certInfo == null)
                {
                    // A missing issuer at any step aborts the walk, and the message names the
                    // starting certificate.
                    throw new Exception("Could not find Root Cert for " + cert.SubjectX500Name);
                }

                chain.Add(certInfo);

            } while (!certInfo.IsRoot);

            return chain;
        }

        #endregion
    }
}
