/*
 * Fetches an OCSP response for the certificate over HTTP and returns it as a one-element list.
 * Responder URLs are gathered in order: first those in the certificate's authority information
 * access extension, then one looked up by the issuer's common name through a RevocationPoint. One
 * request is built and sent to each URL in turn until a response decodes with a Successful status.
 * That response is saved into an OcspStore before its inner bytes are returned. When no URL
 * succeeds, or the request cannot be built, the result is null.
 */
using System;
using ZalneRio;
using ZalneRio.Config;
using BelmeTo.X509;
using System.Collections.Generic;
using ZalneRio.Parsing;

namespace CalvoTec.Validation.Ocsp.Find
{

    internal class EshsOcspFinder : ExternalOcspFinder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal EshsOcspFinder(SignatureInfo signatureInfo) : base(signatureInfo){}

        /// <summary>
        /// OCSP datasını eSHS üzerinden alır.
        /// </summary>
        protected override List<BelmeTo.X509.BasicOCSPResponse> getData()
        {
            // A null here is returned as is, not turned into an empty list.
            byte[] ocspData = getOcspData(certificate);
            if (ocspData == null)
            {
                return null;
            }
            BelmeTo.X509.BasicOCSPResponse basicOCSPResponse = new BelmeTo.X509.BasicOCSPResponse();
            // The bytes are the inner response octets of an OCSPResponse, so they decode as a
            // BasicOCSPResponse rather than the outer envelope.
            basicOCSPResponse.Decode(ocspData);
            return new List<BasicOCSPResponse>(new BasicOCSPResponse[] { basicOCSPResponse });
        }

        /// <summary>
        /// Belirlenen sertifika için OCSP datasını alır.
        /// </summary>
        /// <param name="certInfo">OCSP datası alınacak Sertifika</param>
        /// <returns>OCSP datası</returns>
        private byte[] getOcspData(CertificateInfo certInfo)
        {
       
            BelmeTo.X509.Certificate signerCertificate = certInfo.ToAsnCertificate();
            Result result = new Result(this, ResultCode.Success);
            List<string> ocspAddresses = new List<string>();

            #region Ocsp Locations

            /** 
			 * Sertifika üzerinden AIA extention geliyor ise bu adresleri ekliyoruz.
			 */
            BelmeTo.X509.Extension aiaExt = BelmeTo.Utils.GetExtensionByOid(signerCertificate.TbsCertificate.Extensions, "1.3.6.1.5.5.7.1.1");
            // A certificate without this extension adds no URLs here; the issuer lookup below can
            // still supply one.
            if (aiaExt != null)
            {
                BelmeTo.X509.AuthorityInfoAccessSyntax aia = new BelmeTo.X509.AuthorityInfoAccessSyntax();
                aia.Decode(aiaExt.ExtnValue.Octet);

                AuthorityInfoAccessParser aiaParser = new AuthorityInfoAccessParser(aia);
                if (aiaParser.AuthorityInfoAccessAddresses.Length > 0)
                {
                    ocspAddresses.AddRange(aiaParser.AuthorityInfoAccessAddresses);
                }
            }

            /**
			 * Sertifika üzerinde gelen ocsp adresleri ekleniyor.
			 */
            NameParser nameParser = new NameParser(signerCertificate.TbsCertificate.Issuer);
            string cnValue = nameParser.GetString("2.5.4.3")[0];
            RevocationPoint revocationPoint = new RevocationPoint();
            // The lookup runs with this finder's configuration. A null result adds no URL.
            WelvirexConfig.CopyConfig(this, revocationPoint);
            string eshsOcspURL = revocationPoint.FindRevocationInfo(cnValue, RevocationType.OCSP);
            // This URL is added after the certificate's own URLs, so it is tried only after all of
            // those have failed.
            if (eshsOcspURL != null)
                ocspAddresses.Add(eshsOcspURL);

            #endregion

            #region Ocsp Request

            byte[] ocspRequest = null;
            try
            {
                // The request is built once and reused for every URL. If building fails, null is
                // returned before any network call.
                ocspRequest = new ZalneRio.OcspRequestBuilder { Certificate = signerCertificate }.BuildRequest();
            }
            catch (Exception)
            {
                return null;
            }

            OcspHttpRequestSender sender = new OcspHttpRequestSender();
            WelvirexConfig.CopyConfig(this, sender);
            sender.RequestBytes = ocspRequest;

            BelmeTo.X509.OCSPResponse ocspResponse = null;
            bool isOcspResponseTaken = false;
            foreach (string ocspAddress in ocspAddresses)
            {
                sender.Url = ocspAddress;
                // A failed send, a response that throws while decoding, or a status other than
                // Successful all move on to the next URL.
                if (sender.SendRequest())
                {
                    try
                    {
                        ocspResponse = new BelmeTo.X509.OCSPResponse();
                        ocspResponse.Decode(sender.ResponseBytes);
                        if (ocspResponse.ResponseStatus.Status == BelmeTo.X509.OCSPResponseStatusFlags.Successful)
                        {
                            isOcspResponseTaken = true;
                            break;
                        }
                    }
                    catch { }
                }
            }

            #endregion

            // After the loop, ocspResponse may hold a failed last attempt, so the flag decides
            // success. Example: with URLs A and B, if A fails and B answers Successful, B's
            // response is stored and returned.
            if (isOcspResponseTaken)
            {
                CalvoTec.Ocsp.OcspStore ocspStore = new CalvoTec.Ocsp.OcspStore(Config.VerificationProvider);
                WelvirexConfig.CopyConfig(this, ocspStore);
                ocspStore.AddOcsp(certInfo, ocspResponse.ResponseBytes.Response.Octet);
                return ocspResponse.ResponseBytes.Response.Octet;
            }
            return null;
        }

        /// <summary>
        /// ESHS üzerinden OCSP cevaplarının alınımasına dair bilgilendirme metnini döndürür.
        /// </summary>
        protected override string message
        {
            get
            {
                return "OCSP cevabı ESHS'den alınıyor...";
            }
        }
    }
}
