/*
 * Extends a signature's revocation evidence by collecting the certificates and revocation data
 * (OCSP responses and CRLs) that applied at signing time and attaching them to the SignatureInfo
 * as unsigned attributes. The public EST2ESXL hands this work to an ArchiveCollector built from
 * the helper's Config. The private legacy path works differently. fillValues walks the signer's
 * certificate chain as a growing work list, fetching OCSP first and falling back to CRLs, and also
 * adds each OCSP signer's chain to that list. The add* methods then write reference attributes
 * before value attributes, and the path recurses into nested time stamps.
 */
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.Extras;
using BelmeTo.X509;
using Welvirex.Asn1Utils;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Parsing;
using CalvoTec.Crl.WebService;
using CalvoTec.Validation.Root;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
namespace CalvoTec.Archive
{
    /// <summary>
    /// Zaman damgaları standartlardaki formatlara(CMSAlgorithmProtection.xsd, DAMGA Zaman Damgası Kütüphane.pdf ve ESP Teknik Dokümanı 3.0.docx) uygun hale getirmek için kullanılacak.
    /// </summary>
    public class ArchiveHelper : IConfigurable
    {
        /// <summary>
        /// Backing field for Config; stays null until a caller assigns a configuration.
        /// </summary>
        private WelvirexConfig config;

        /// <summary>
        /// Read by getCrl, getCrlOffline and downloadCRLFile, and handed to the collector and to
        /// the OCSP sender. The Config a caller sets therefore governs CRL source, web service URL
        /// and proxy.
        /// </summary>
        public WelvirexConfig Config
        {
            // Falls back to WelvirexConfig.DefaultConfig while nothing has been set, so assigning
            // null restores the default instead of leaving the helper without a configuration.
            get { if (config == null) return WelvirexConfig.DefaultConfig; return config; }
            set { config = value; }
        }

        /// <summary>
        /// EST'ye kadar oluşmuş zaman damgalarını standartlara uygun olarak değiştirmek için kullanılacak. Değişiklikler eski zaman damgalarına değil yeni bilgilere uygulanır.
        /// </summary>
        private void EST2ESXL_OLD(SignatureInfo si)
        {
            // soyadı damga zamanı itibariyle geçerli sertifika zinciri bilgisi
            List<CertificateInfo> certificateValues = new List<CertificateInfo>();

            // en son haliyle OSCPResponse'lar
            List<BasicOCSPResponse> ocspValues = new List<BasicOCSPResponse>();

            // en son haliyle CRL'ler
            List<CertificateListLite> crlValues = new List<CertificateListLite>();

            // Yukarıdaki 3 değişken son hallerini işaret ederek bu metoda gönderilir.
            fillValues(si, certificateValues, ocspValues, crlValues);

            // EST zaman damgasına gerekli refs bilgileri eklenir.
            addCertificateReferences(si, certificateValues);
            // Reference attributes are added before value attributes, so they appear on the
            // signature in that order. All four calls read the same lists that fillValues just
            // filled.
            addRevocationReferences(si, ocspValues, crlValues);

            // EST zaman damgasına gerekli values bilgileri eklenir.
            addCertificateValues(si, certificateValues);
            addRevocationValues(si, ocspValues, crlValues);

            // Zaman damgası içindeki zaman damgaları işlenir.
            if (si.TimeStamps != null)
                foreach (TimeStampValues tv in si.TimeStamps)
                {
                    // Nested time stamps go through the public collector-based EST2ESXL, not this
                    // legacy path. Only the first SignatureInfo of each time stamp is processed.
                    EST2ESXL(tv.TimeStamp.SignatureInfos[0]);
                }
        }

        /// <summary>
        /// Gathers revocation data for the signer's certificate as of the signing time and writes
        /// it into si in two steps. The collector fills rmList, and InsertValues must then receive
        /// that same list.
        /// </summary>
        public void EST2ESXL(SignatureInfo si)
        {

            // The signing time chosen here is the reference instant for which the collector looks
            // up revocation data.
            CertificateInfo certificateInfo = si.Certificate;
            DateTime time = si.GetSigningTime();

            // Both sources are requested, so the collector is asked for OCSP and CRL data together
            // rather than one as a fallback.
            bool checkOcsp = true;
            bool checkCrl = true;

            List<CertificateRevocationDataMatcher> rmList = new List<CertificateRevocationDataMatcher>();

            ArchiveCollector collector = new ArchiveCollector(Config);
            // rmList starts empty and is populated by this call; InsertValues below depends on
            // that.
            collector.FillValues(certificateInfo, time, rmList, checkOcsp, checkCrl);
            collector.InsertValues(si, rmList);
        }

        /// <summary>
        /// Fills the three output lists in place. certificateValues serves as both the result and
        /// the work queue. Any certificate appended during the loop, such as an OCSP signer's
        /// chain, is visited in a later iteration. A non-root certificate with no usable OCSP
        /// response and no usable CRL aborts the whole call with an exception.
        /// </summary>
        private void fillValues(SignatureInfo si, List<CertificateInfo> certificateValues, List<BasicOCSPResponse> ocspValues, List<CertificateListLite> crlValues)
        {
            // elimizdeki sertifika zincirine ait OCSPResponse'ları bulmaya çalışacağız
            // aynı zamanda ocsp cevapları üzerinden yeni sertifika zincirleri bulup
            // onların cevaplarını da arayacağız

            // zamanla birlikte kök sertifikalar değişiyor olabilir ihtimaline binaen 
            certificateValues.Add(si.Certificate);

            // imzalayan soyadı sertifikasının kökünden itibaren soyadı zincirini bulur.
            // Kökten diğer sertifikalara doğru iterasyon bitirilecek
            certificateValues.AddRange(RootStore.GetRootCertChain(si.Certificate));
            CertificateInfo certInfo;
            BasicOCSPResponse bor;
            CertificateListLite crl;
            CertificateInfo crlCert;
            // Count is re-read on every pass, which is what lets certificates added by
            // addCertificate below be processed in the same loop.
            for (int certIndex = 0; certIndex < certificateValues.Count; certIndex++)
            {
                certInfo = certificateValues[certIndex];
                // bulunan sertifikanın kök sertifika olup olmadığı kontrol edilir.
                // Kök sertifikaların iptali söz konusu olmadığı için
                if (certInfo.IsRoot) continue;


                // OCSP is tried first. A null result means that no URL produced a successful
                // response.
                bor = getOcspResponse(certInfo);
                if (bor == null)
                {
                    //ocsp response'a ulaşılamadıysa crl sorgusu yapılacak
                    crl = getCrl(certInfo, si.GetSigningTime());
                    if (crl == null)
                    {
                        // Thrown only when both OCSP and a CRL valid at the signing time are
                        // unavailable for this certificate.
                        throw new Exception("'" + certInfo.SubjectX500Name + "' sertifikası için hiç bir iptal bilgisine ulaşılamadı!");
                    }
                    else
                    {
                        addCrl(crlValues, crl);
                    }
                    // A certificate covered by a CRL needs no OCSP-signer handling, so the rest of
                    // the loop body is skipped.
                    continue;
                }

                ocspValues.Add(bor);

                // ocsp'ye imza atan sertifikanın da zaman damgasına imza atarken kullanılan soyadı sertifika zincirinin içinde bulunması gerekiyor.
                // Yoksa gelecekte sadece zaman damgalarına bakılarak bu zaman damgasının imzalandığı zaman imzaya konu sertifikanın da geçerli olup olmadığı anlaşılamayabilir.
                crlCert = getOcspSignerCertificate(bor);
                // The signer's CRL is checked against the response's ProducedAt rather than the
                // signature's signing time. The revocation status of the responder is thus tied to
                // the moment it answered.
                crl = getCrl(crlCert, bor.TbsResponseData.ProducedAt.Value);
                if (crl == null)
                {
                    throw new Exception("'" + crlCert.SubjectX500Name + "' sertifikası için hiç bir iptal bilgisine ulaşılamadı!");
                }
                else
                {
                    addCrl(crlValues, crl);
                }


                // addCertificate skips entries already in the list, which keeps a shared chain
                // from being queued twice.
                foreach (CertificateInfo ci in RootStore.GetRootCertChain(crlCert))
                {
                    addCertificate(certificateValues, ci);
                }
            }

            // The signer's certificate was only queued so that its revocation data would be
            // fetched. It is removed so that it is not written into the reference and value
            // attributes.
            certificateValues.Remove(si.Certificate);
        }


        /// <summary>
        /// List.Contains uses CertificateInfo's equality, so duplicate detection follows whatever
        /// equality that type defines.
        /// </summary>
        protected void addCertificate(List<CertificateInfo> certs, CertificateInfo cert)
        {
            if (!certs.Contains(cert))
            {
                certs.Add(cert);
            }
        }
        /// <summary>
        /// Deduplicates by comparing full DER encodings byte for byte. Two CRL objects with
        /// identical bytes are stored once, while CRLs that differ in any byte are both kept.
        /// </summary>
        protected void addCrl(List<CertificateListLite> crlValues, CertificateListLite crl)
        {
            //tüm crl dosyaları (this/nextupdate itibariyle 2 haftalık dosyalar) indirildiğinden crl'lerin hepsinin kendine has bilgileri var demektir.
            //yani birisinin this update ve next update bilgilerini çıkardığında aynı dosyadan indirilmiş diğeri karşımıza sonuç olarak çıkmayacaktır.

            byte[] b = crl.Encode();
            // Each existing entry is re-encoded on every call, so the cost grows with the number
            // of CRLs already collected.
            foreach (CertificateListLite cll in crlValues)
                if (ZalneRio.Utils.AreEqual(cll.Encode(), b))
                    return;
            crlValues.Add(crl);
        }
        /// <summary>
        /// Builds one OtherCertID per certificate from its raw bytes, in list order, and attaches
        /// them all as a single CompleteCertificateRefs unsigned attribute.
        /// </summary>
        private void addCertificateReferences(SignatureInfo si, List<CertificateInfo> certificateValues)
        {
            CompleteCertificateRefs ccr = new CompleteCertificateRefs();
            foreach (CertificateInfo ci in certificateValues)
                ccr.Add((OtherCertID)ArchiveFactory<OtherCertID>.CreateData(ci.RawData));
            si.AddUnsignedAttribute(new CompleteCertificateRefsAttr(ccr).ToAsnAttribute());
        }
        /// <summary>
        /// Places every OCSP identifier and every CRL identifier into one CrlOcspRef. That single
        /// entry is then wrapped in CompleteRevocationRefs, so the attribute holds exactly one
        /// reference group regardless of list sizes.
        /// </summary>
        private void addRevocationReferences(SignatureInfo si, List<BasicOCSPResponse> ocspValues, List<CertificateListLite> crlValues)
        {
            CrlOcspRef cor = new CrlOcspRef();

            OcspResponsesID ori;
            foreach (BasicOCSPResponse asnOcspValue in ocspValues)
            {
                ori = (OcspResponsesID)ArchiveFactory<OcspResponsesID>.CreateData(asnOcspValue.Encode());
                cor.Ocspids.OcspResponses.Add(ori);
            }

            CrlValidatedID crlvi = null;
            foreach (CertificateListLite cll in crlValues)
            {
                crlvi = (CrlValidatedID)ArchiveFactory<CrlValidatedID>.CreateData(cll.Encode());
                cor.Crlids.Crls.Add(crlvi);
            }

            // The CompleteRevocationRefs holds one CrlOcspRef, added here.
            CompleteRevocationRefs crr = new CompleteRevocationRefs();
            crr.Add(cor);

            si.AddUnsignedAttribute(new CompleteRevocationRefsAttr(crr).ToAsnAttribute());
        }
        /// <summary>
        /// Writes the full ASN.1 certificates, in the same order used for the references, as one
        /// CertificateValues attribute.
        /// </summary>
        private void addCertificateValues(SignatureInfo si, List<CertificateInfo> certificateValues)
        {
            CertificateValues cv = new CertificateValues();
            foreach (CertificateInfo ci in certificateValues)
            {
                cv.Add(ci.ToAsnCertificate());
            }
            si.AddUnsignedAttribute(new CertificateValuesAttr(cv).ToAsnAttribute());
        }
        /// <summary>
        /// Stores the OCSP responses as they are. Each lite CRL is re-decoded into a full
        /// CertificateList because RevocationValues holds that type.
        /// </summary>
        private void addRevocationValues(SignatureInfo si, List<BasicOCSPResponse> ocspValues, List<CertificateListLite> crlValues)
        {
            RevocationValues rv = new RevocationValues();
            foreach (BasicOCSPResponse bor in ocspValues)
            {
                rv.OcspVals.Add(bor);
            }

            CertificateList cl = null;
            foreach (CertificateListLite clits in crlValues)
            {
                cl = new CertificateList();
                // An encode/decode round trip converts the lite form into the full structure
                // without a dedicated conversion.
                cl.Decode(clits.Encode());
                rv.CrlVals.Add(cl);
            }

            si.AddUnsignedAttribute(new RevocationValuesAttr(rv).ToAsnAttribute());
        }


        /// <summary>
        /// Returns the whole OCSPResponse envelope, in contrast to getOcspData, which returns only
        /// the inner response bytes. URLs are tried in order: first those from the extension
        /// decoded as authority info access, then the one RevocationPoint finds for the issuer. The
        /// first response that decodes with status Successful is returned, and null is returned if
        /// none does.
        /// </summary>
        protected OCSPResponse getNonBasicOcspResponse(CertificateInfo certInf)
        {
            Certificate cert = certInf.ToAsnCertificate();
            List<String> ocspURLs = new List<String>();
            // A certificate without this extension still reaches the RevocationPoint lookup below,
            // so the URL list may come only from that source.
            Extension authInfoAccess = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");
            if (authInfoAccess != null)
            {
                AuthorityInfoAccessSyntax accessData =
                    new AuthorityInfoAccessSyntax();

                accessData.Decode(authInfoAccess.ExtnValue.Octet);

                AuthorityInfoAccessParser accessParser =
                    new AuthorityInfoAccessParser(accessData);

                if (accessParser.AuthorityInfoAccessAddresses.Length != 0)
                {
                    // OCSP URL adreslerini ekliyoruz.
                    ocspURLs.AddRange(accessParser.AuthorityInfoAccessAddresses);
                }
            }

            // Revocation point adresini içinden OCSP URL'i alıyoruz.
            NameParser issuerParser = new NameParser(cert.TbsCertificate.Issuer);
            // Takes the first value the issuer name holds for this attribute. That string is the
            // key passed to RevocationPoint.
            String issuerName = issuerParser.GetString("2.5.4.3")[0];
            RevocationPoint rp = new RevocationPoint();

            String ocspUrl = rp.FindRevocationInfo(issuerName, RevocationType.OCSP);
            if (ocspUrl != null)
            {
                ocspURLs.Add(ocspUrl);
            }

            // OCSP istek yapısını oluşturup binary hale getiriyoruz.
            byte[] ocspRequestBytes = new OcspRequestBuilder()
            {
                Certificate = cert
            }.BuildRequest();

            // One sender is reused for every URL. Only Url changes between attempts, and the
            // request bytes and copied configuration stay the same.
            OcspHttpRequestSender sender = new OcspHttpRequestSender();
            WelvirexConfig.CopyConfig(this, sender);
            sender.RequestBytes = ocspRequestBytes;

            OCSPResponse result = null;
            // OCSP URL üzerinden OCSP cevabını alıyoruz.
            foreach (String ocspUrl2 in ocspURLs)
            {
                sender.Url = ocspUrl2;
                if (sender.SendRequest())
                {
                    try
                    {
                        result = new OCSPResponse();
                        result.Decode(sender.ResponseBytes);
                        // A response that decodes but carries a non-successful status is not
                        // returned, and the loop moves on to the next URL.
                        if (result.ResponseStatus.Status == OCSPResponseStatusFlags.Successful)
                        {
                            return result;
                        }
                    }
                    catch
                    {
                        // A response that fails to decode is skipped instead of ending the search.
                        continue;
                    }
                }
            }

            // Reached when the list is empty, when every send fails, or when no response decoded
            // with status Successful.
            return null;
        }

        /// <summary>
        /// Assumes the envelope carries ResponseBytes, which getNonBasicOcspResponse guarantees by
        /// returning only responses with status Successful. The inner octets are decoded as a
        /// BasicOCSPResponse.
        /// </summary>
        protected BasicOCSPResponse getBasicOcspResponseFromOcspResponse(OCSPResponse ocspResponse)
        {
            byte[] basicResponseBytes = ocspResponse.ResponseBytes.Response.Octet;
            BasicOCSPResponse basicOcspResponse = new BasicOCSPResponse();
            basicOcspResponse.Decode(basicResponseBytes);
            return basicOcspResponse;
        }


        /// <summary>
        /// Returns null when getOcspData found no successful responder, which tells fillValues to
        /// fall back to a CRL.
        /// </summary>
        protected BasicOCSPResponse getOcspResponse(CertificateInfo certInf)
        {
            byte[] ocspData = getOcspData(certInf);
            if (ocspData == null)
            {
                return null;
            }

            BasicOCSPResponse bor = new BasicOCSPResponse();
            bor.Decode(ocspData);
            return bor;
        }

        /// <summary>
        /// Follows the same URL gathering and ordering as getNonBasicOcspResponse. It returns the
        /// inner response octets of the first response with status Successful, ready to be decoded
        /// as a BasicOCSPResponse.
        /// </summary>
        private byte[] getOcspData(CertificateInfo certInfo)
        {
            BelmeTo.X509.Certificate cert = certInfo.ToAsnCertificate();
            List<String> ocspURLs = new List<String>();
            Extension authInfoAccess = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");
            if (authInfoAccess != null)
            {
                AuthorityInfoAccessSyntax accessData =
                    new AuthorityInfoAccessSyntax();

                accessData.Decode(authInfoAccess.ExtnValue.Octet);

                AuthorityInfoAccessParser accessParser =
                    new AuthorityInfoAccessParser(accessData);

                if (accessParser.AuthorityInfoAccessAddresses.Length != 0)
                {
                    // OCSP URL adreslerini ekliyoruz.
                    ocspURLs.AddRange(accessParser.AuthorityInfoAccessAddresses);
                }
            }

            // Revocation point adresini içinden OCSP URL'i alıyoruz.
            NameParser issuerParser = new NameParser(cert.TbsCertificate.Issuer);
            String issuerName = issuerParser.GetString("2.5.4.3")[0];
            RevocationPoint rp = new RevocationPoint();

            String ocspUrl = rp.FindRevocationInfo(issuerName, RevocationType.OCSP);
            if (ocspUrl != null)
            {
                ocspURLs.Add(ocspUrl);
            }

            // OCSP istek yapısını oluşturup binary hale getiriyoruz.
            byte[] ocspRequestBytes = new OcspRequestBuilder()
            {
                Certificate = cert
            }.BuildRequest();

            OcspHttpRequestSender sender = new OcspHttpRequestSender();
            WelvirexConfig.CopyConfig(this, sender);
            sender.RequestBytes = ocspRequestBytes;

            OCSPResponse result = null;
            // OCSP URL üzerinden OCSP cevabını alıyoruz.
            foreach (String ocspUrl2 in ocspURLs)
            {
                sender.Url = ocspUrl2;
                if (sender.SendRequest())
                {
                    try
                    {
                        result = new OCSPResponse();
                        result.Decode(sender.ResponseBytes);
                        if (result.ResponseStatus.Status == OCSPResponseStatusFlags.Successful)
                        {
                            // Only the embedded basic response bytes leave this method; the outer
                            // status wrapper is dropped.
                            return result.ResponseBytes.Response.Octet;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the responder certificate out of the certificates embedded in the response.
        /// Returns null when the response embeds none, or when none of them passes the check below.
        /// </summary>
        protected CertificateInfo getOcspSignerCertificate(BasicOCSPResponse basicOcspResponse)
        {
            if (basicOcspResponse.Certs.Count == 0)
            {
                return null;
            }
            CertificateInfo ci = null;
            // The check accepts only certificates whose extended key usage allows OCSP signing.
            // When several qualify, the first in list order wins.
            ExtendedKeyUsageCheck ekc = new ExtendedKeyUsageCheck(ExtKeyUsageType.OCSPSigning);
            for (int i = 0; i < basicOcspResponse.Certs.Count; i++)
            {
                ci = new CertificateInfo(basicOcspResponse.Certs[i]);
                if (ekc.Process(ci).Code == ResultCode.Okay)
                {
                    return ci;
                }
            }
            return null;
        }

        /// <summary>
        /// The source is chosen by configuration: saved offline data if CrlCheckOptions contains
        /// OfflineSavedData, otherwise a download from the certificate's distribution points.
        /// Whichever source is used, the CRL is accepted only if the signing time falls inside its
        /// update window.
        /// </summary>
        protected CertificateListLite getCrl(CertificateInfo certInf, DateTime signingTime)
        {
            CertificateListLite crl = null;
            // Only the offline source receives the signing time; the online path downloads
            // whatever the distribution point currently serves.
            if (Config.CrlCheckOptions.Contains(CrlCheckOption.OfflineSavedData))
            {
                crl = getCrlOffline(certInf, signingTime);
            }
            else
            {
                crl = getCrlOnline(certInf);
            }

            if (crl == null)
            {
                return null;
            }

            // İmza tarihinde ait CRL'in üzerinden cevap almaya gidilen CRL dağıtım noktasına ait crl dosyasının geçerliliği kontrol ediliyor
            if ((crl.TbsCertList.ThisUpdate.Value.ToUniversalTime() < signingTime.ToUniversalTime()) &&
                (crl.TbsCertList.NextUpdate.Value.ToUniversalTime() > signingTime.ToUniversalTime()))
            {
                // Both bounds are strict and compared in UTC. For example, with ThisUpdate at hour
                // 0 and NextUpdate at hour 336, a signing time at hour 100 returns the CRL, while
                // one at exactly hour 336 or hour 0 yields null.
                return crl;
            }

            return null;
        }

        /// <summary>
        /// Returns null when no distribution point could be downloaded; otherwise decodes the first
        /// successful download.
        /// </summary>
        private CertificateListLite getCrlOnline(CertificateInfo certInf)
        {
            byte[] rawCrl = downloadCRLFile(certInf);
            if (rawCrl == null)
            {
                return null;
            }

            CertificateListLite crl = new CertificateListLite();
            crl.Decode(rawCrl);
            return crl;
        }

        /// <summary>
        /// Asks the configured CRL web service for CRLs matching the certificate and signing time.
        /// The service is disposed before decoding, and only the first non-null entry is decoded
        /// and returned.
        /// </summary>
        private CertificateListLite getCrlOffline(CertificateInfo certInf, DateTime signingTime)
        {
            byte[][] fileBytes = null;
            using (CrlService service = new CrlService())
            {
                // The endpoint comes from Config, so an unset configuration uses whatever URL
                // DefaultConfig holds.
                service.Url = this.Config.CrlWebServiceUrl;
                fileBytes = service.GetCrls(certInf.RawData, signingTime);
            }

            if (fileBytes == null)
            {
                return null;
            }
            // Null entries are skipped, and any entries after the first non-null one are ignored.
            foreach (byte[] rawCrl in fileBytes)
            {
                if (rawCrl != null)
                {
                    CertificateListLite crl = new CertificateListLite();
                    crl.Decode(rawCrl);
                    return crl;
                }
            }
            return null;
        }


        /// <summary>
        /// Reads the certificate's distribution point extension and tries every listed URL in order
        /// through the configured CRL proxy. Returns the first non-null download, or null if the
        /// extension is absent or every download fails.
        /// </summary>
        private byte[] downloadCRLFile(CertificateInfo certInfo)
        {
            // The extension value is decoded as CRLDistributionPoints below; without the extension
            // there is nowhere to download from.
            BelmeTo.X509.Extension crlUrlExt = BelmeTo.Utils.GetExtensionByOid(certInfo.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.31");
            if (crlUrlExt == null)
            {
                return null;
            }

            CRLDistributionPoints dist = new CRLDistributionPoints();
            dist.Decode(crlUrlExt.ExtnValue.Octet);
            byte[] result = null;
            List<string> urls = getCrlUrls(dist);
            // The proxy is fetched once and shared by all download attempts.
            IWebProxy proxy = Config.GetCrlProxy();
            foreach (String fileUrl in urls)
            {
                // A null result moves on to the next URL, so one unreachable distribution point
                // does not stop the search.
                result = ZalneRio.Utils.DownloadFrom(fileUrl, proxy);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Flattens the names of all distribution points into one list, keeping the order of points
        /// and of names within each point.
        /// </summary>
        private List<string> getCrlUrls(CRLDistributionPoints crlDistributionPoints)
        {
            List<string> distList = new List<string>();
            foreach (DistributionPoint dp in crlDistributionPoints)
            {
                string[] fileUrls = new DistributionPointParser(dp).DistributionPointName;
                distList.AddRange(fileUrls);
            }
            return distList;
        }

    }
}
