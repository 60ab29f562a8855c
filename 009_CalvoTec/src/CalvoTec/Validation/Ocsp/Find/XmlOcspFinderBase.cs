/*
 * Selects, from full OCSPResponse envelopes, the one to use for a certificate of an XML signature.
 * Each envelope is unwrapped to its basic response. It is kept when its first single response has
 * the certificate's serial number and it was produced no more than two minutes before the signing
 * time. The first such envelope is returned encoded; otherwise the result is Failed.
 */
using BelmeTo.X509;
using ZalneRio;
using System;
using System.Collections.Generic;
using BelmeTo;


namespace CalvoTec.Validation.Ocsp.Find
{
    abstract class XmlOcspFinderBase
        : FinderBase<OCSPResponse>
    {
        #region FinderBase<OcspResponse> Members

        /// <summary>
        /// Veri bileþenlerinden tipe uymayanlar çýkartýlýr.
        /// Veri bileþenleri içerisinde ilgili imzalama tarihi dahilinde yer alan OCSP cevabýnýn aranmasýný gerçekleþtirir.
        /// </summary>
        /// <param name="ocsps">Ocsp'lerin verisinin bulunduðu liste</param>
        /// <returns>Sertifikaya ait bir ocsp cevabý</returns>
        protected override SearchResult search(List<OCSPResponse> ocsps)
        {
            SearchResult returnData
                = new SearchResult();
            returnData.Result = new Result(this, ResultCode.OK);

            // Unlike the non-XML search, signing time rather than control time is the reference
            // point.
            DateTime? signingTime
                = signatureInfo.GetSigningTime();

            // A missing signing time or a null list skips the loop and falls through to the
            // failure.
            if (signingTime.HasValue
                && ocsps != null)
            {
                foreach (OCSPResponse ocsp
                    in ocsps)
                {
                    BasicOCSPResponse basicOcsp
                        = new BasicOCSPResponse();
                    basicOcsp.Decode(ocsp.ResponseBytes.Response.Octet);

                    // Only the first single response is read, and matching is by serial number
                    // alone.
                    if (((AsnBigInteger)basicOcsp.TbsResponseData.Responses[0].CertID.SerialNumber).Value
                        == ((AsnBigInteger)certificate.ToAsnCertificate().TbsCertificate.SerialNumber).Value)
                    {
                        // This is the same two-minute window as the non-XML search: for example,
                        // signing at 10:00 accepts a response produced at 09:59 but not one
                        // produced at 09:57.
                        if (ZalneRio.Utils.CompareDateTime(
                            signingTime.Value, 
                            basicOcsp.TbsResponseData.ProducedAt.Value.AddMinutes(2)) < 1)
                        {
                            returnData.Data = ocsp.Encode();
                            returnData.Result.Code = ResultCode.OK;
                            returnData.Result.Message
                                = "Imzalama tarihine ilişkin ocsp verisi bulundu.";
                            return returnData;
                        }
                    }
                }
            }

            returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imzalama tarihine ilişkin ocsp verisi bulunamadı!", ResultCode.Failed);
            return returnData;
        }

        #endregion

        #region Constructor
        protected XmlOcspFinderBase(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion

        #region Properties
        /// <summary>
        /// FindArg bytes, when set, replace the signer certificate as the one searched for.
        /// </summary>
        protected virtual CertificateInfo certificate
        {
            get
            {
                if (this.FindArg != null)
                {
                    return new CertificateInfo(this.FindArg);
                }
                else
                {
                    return signatureInfo.Certificate;
                }
            }
        } 
        #endregion
    }
}
