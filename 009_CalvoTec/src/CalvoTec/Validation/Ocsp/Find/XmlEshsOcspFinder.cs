/*
 * Fetches a fresh OCSP response for a certificate from online responders. getOcspData gathers
 * responder URLs, first from the certificate's Authority Information Access extension and then one
 * found by issuer common name in the configured revocation points. It builds a request and sends
 * it to each URL in turn until one returns a successful status. The inner basic response is then
 * saved in the local OCSP store, and the full encoded response is returned. getData decodes it
 * back into a one-element list for the base search. Any failure along the way yields null.
 */
using System;
using System.Collections.Generic;

using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Http;
using ZalneRio.Parsing;
using BelmeTo;
using ZalneRio.Config;
using CalvoTec.Ocsp;


namespace CalvoTec.Validation.Ocsp.Find
{
    /// <summary>
    /// OCSP aramayý gerçekleþtiren iþ sýnýfýdýr.
    /// </summary>
    class XmlEshsOcspFinder
        : XmlOcspFinderBase
    {
        #region Constructor

        internal XmlEshsOcspFinder(SignatureInfo signatureInfo)
            : base(signatureInfo) { }

        #endregion

        #region ExternalOcspFinder Members

        /// <summary>
        /// Denetleme aþamasýndaki iþlenen deðerlerden OCSPReponder'ý almalýyýz.
        /// </summary>
        /// <returns>Ocsp cevabý</returns>
        protected override List<OCSPResponse> getData()
        {
            // The certificate is the one from FindArg when set, else the signer certificate.
            byte[] ocspData = getOcspData(certificate);
            if (ocspData == null)
            {
                return null;
            }

            OCSPResponse responseOcsp = new OCSPResponse();
            responseOcsp.Decode(ocspData);

            List<OCSPResponse> ocspsData = new List<OCSPResponse>();
            ocspsData.Add(responseOcsp);

            return ocspsData;
        }


        private byte[] getOcspData(CertificateInfo certInfo)
        {
            // Sertifikaya ait ocsp isteðini üretir ve sonucu döndürür,
            Certificate cert = certInfo.ToAsnCertificate();

            Result result
                = new Result(this, ResultCode.OK);

            List<string> urls = new List<string>();

            // AIA dizininden eriþim bilgileri alýnýyor
            Extension ocspEndPoints = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");
            // A certificate without that extension adds no URLs here; only the revocation point
            // lookup below can supply one.
            if (ocspEndPoints != null)
            {
                // AuthorityInfoAccessSyntax
                AuthorityInfoAccessSyntax aias 
                    = new AuthorityInfoAccessSyntax();
                aias.Decode(ocspEndPoints.ExtnValue.Octet);

                AuthorityInfoAccessParser aiaParser
                    = new AuthorityInfoAccessParser(aias);
                if (aiaParser.AuthorityInfoAccessAddresses.Length != 0)
                {
                    urls.AddRange(aiaParser.AuthorityInfoAccessAddresses);
                }
            }

            NameParser parserIssuer = new NameParser(cert.TbsCertificate.Issuer);
            // Only the first common-name value of the issuer name is used as the lookup key.
            string issuerCN = parserIssuer.GetString("2.5.4.3")[0];

            RevocationPoint revPoint = new RevocationPoint();
            WelvirexConfig.CopyConfig(this, revPoint);

            // This URL is appended after the certificate's own addresses, so it is tried last.
            string ocspUrl = revPoint.FindRevocationInfo(issuerCN, RevocationType.OCSP);
            if (ocspUrl != null)
            {
                urls.Add(ocspUrl);
            }

            byte[] request = null;

            try
            {
                OcspRequestBuilder requestBuilder
                    = new OcspRequestBuilder
                    {
                        Certificate = cert
                    };
                // A request that cannot be built ends the search with null, before any network
                // call.
                request = requestBuilder.BuildRequest();
            }
            catch (Exception)
            {
                return null;
            }

            // OCSPResponse cevabýnýn dökümanýný oluþtur.
            // Burada OCSP response gerçekleþtirilir.
            OcspHttpRequestSender requestSender = new OcspHttpRequestSender();
            WelvirexConfig.CopyConfig(this, requestSender);
            requestSender.RequestBytes = request;

            OCSPResponse ocspResponse = null;

            bool sent = false;

            // The same request bytes are reused for every URL. A failed send, a reply that cannot
            // be decoded or a non-successful status just moves on to the next URL.
            foreach (string url in urls)
            {
                requestSender.Url = url;
                if (requestSender.SendRequest())
                {
                    try
                    {
                        ocspResponse = new OCSPResponse();
                        ocspResponse.Decode(requestSender.ResponseBytes);
                        if (ocspResponse.ResponseStatus.Status == OCSPResponseStatusFlags.successful)
                        {
                            sent = true;
                            break;
                        }
                    }
                    catch { }
                }
            }

            // No URLs at all, or none answering with a successful status, gives null.
            if (sent == false)
            {
                return null;
            }

            OcspStore OcspStore
                = new OcspStore(Config.VerificationProvider);
            WelvirexConfig.CopyConfig(this, OcspStore);
            // Only the inner BasicOCSPResponse octets are stored, keyed by the certificate, while
            // the caller gets the whole envelope.
            OcspStore.AddOcsp(certInfo, ocspResponse.ResponseBytes.Response.Octet);

            return ocspResponse.Encode();
        }

        protected override string message
        {
            get
            {
                return "OCSP cevabı ESHS'den alınıyor...";
            }
        }

        #endregion
    }
}
