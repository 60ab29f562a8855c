/*
 * Picks, from candidate BasicOCSPResponses, the one to use for a certificate of a signature. For
 * non-XML signatures of the seven types ESC, the ESX variants and ESA, the candidates are first
 * narrowed to the single response whose responder ID, produced-at time and hash match the
 * signature's stored OCSP reference for that certificate. Other signatures keep all candidates.
 * The first remaining response produced no more than two minutes before the control time is
 * returned encoded. The certificate comes from FindArg when a caller set it, else it is the signer
 * certificate.
 */
using System;
using System.Collections.Generic;

using BelmeTo.ESF;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Validation.Ocsp.Find
{
    /// <summary>
    /// OCSP aramayý gerçekleþtiren iþ sýnýfýdýr.
    /// </summary>
    abstract class OcspFinderBase
        : FinderBase<BasicOCSPResponse>
    {
        #region FinderBase<OCSPResponse> Members

        /// <summary>
        /// Veri bileþenlerinden tipe uymayanlar çýkartýlýr.
        /// Veri bileþenleri içerisinde ilgili imzalama tarihi dahilinde yer alan OCSP cevabýnýn aranmasýný gerçekleþtirir.
        /// </summary>
        /// <param name="ocsps">Ocsp'lerin verisinin bulunduðu liste</param>
        /// <returns>Sertifikaya ait bir ocsp cevabý</returns>
        protected override SearchResult search(List<BasicOCSPResponse> ocsps)
        {
            SearchResult returnData = new SearchResult();
            returnData.Result = new Result(this, ResultCode.OK);

            // Control time, not signing time, is the reference point for this search.
            DateTime? controlTime = signatureInfo.GetControlTime();

            // By default every candidate is kept; only the reference branch below replaces this
            // list.
            List<BasicOCSPResponse> compatibleOcsps = ocsps;

            // Ocsp imza dahilinde tutuluyorsa ilgili alanlar kontrol ediliyor
            SignatureType signatureType = signatureInfo.SignatureType;
            if (!(signatureInfo is XmlSignatureInfo
                || signatureInfo is XmlTimeStampSignatureInfo)
                && (signatureType
                    == SignatureType.ESC
                || signatureType
                    == SignatureType.ESX_L
                || signatureType
                    == SignatureType.ESX_L_T1
                || signatureType
                    == SignatureType.ESX_L_T2
                || signatureType
                    == SignatureType.ESA
                || signatureType
                    == SignatureType.ESX_T1
                || signatureType
                    == SignatureType.ESX_T2))
            {
                // Ocsp veri bilgileri toplanýyor
                compatibleOcsps = new List<BasicOCSPResponse>();
                // With no reference entries there is nothing to match, so the search fails before
                // looking at any candidate.
                List<CrlOcspRef> OcspRefs
                    = SignatureInfo.CrlOcspReferences;
                if (OcspRefs == null
                    || OcspRefs.Count < 1)
                {
                    returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imza Dahilinde İptal Referansları Bulunamadı!", ResultCode.Failed);
                    return returnData;
                }

                OcspListID CurrentCertOcspRefList = null;
                // Entry 0 belongs to the signer certificate, and any other certificate uses the
                // entry one past its certificate reference index. For example, index 2 reads entry
                // 3, which needs at least four entries, so a Count of 3 fails below.
                if (SignatureInfo.Certificate.Equals(certificate))
                {
                    CurrentCertOcspRefList = OcspRefs[0].Ocspids;
                }
                else
                {
                    int certReferenceIndex
                        = SignatureInfo.GetCertificateReferenceIndexFor(certificate);
                    if (certReferenceIndex == -1)
                    {
                        returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imza Dahilinde Sertifika İçin Referans Bulunamadı!", ResultCode.Failed);
                        return returnData;
                    }

                    if (OcspRefs.Count
                        <= certReferenceIndex + 1)
                    {
                        returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imza Dahilinde Sertifika Indexine Karşılık Referans Bulunmuyor!", ResultCode.Failed);
                        return returnData;
                    }

                    CurrentCertOcspRefList
                        = OcspRefs[certReferenceIndex + 1].Ocspids;
                }

                // A chosen entry with no OCSP references fails here rather than falling back to
                // all candidates.
                if (CurrentCertOcspRefList == null
                    || CurrentCertOcspRefList.OcspResponses == null
                    || CurrentCertOcspRefList.OcspResponses.Count
                        < 1)
                {
                    returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Sertifikaya İlişkin OCSP Referansı Bulunmuyor!", ResultCode.Failed);
                    return returnData;
                }

                // Only the first OCSP reference of the entry is used. Its identity fields are
                // compared in encoded form.
                byte[] ocspResponderId
                    = CurrentCertOcspRefList.OcspResponses[0]
                        .OcspIdentifier.OcspResponderID.Encode();
                byte[] ocspProducedAt
                    = CurrentCertOcspRefList.OcspResponses[0]
                        .OcspIdentifier.ProducedAt.Encode();
                OtherHash OCSPRepHash
                    = CurrentCertOcspRefList.OcspResponses[0]
                        .OcspRepHash;

                foreach (BasicOCSPResponse ocsp
                    in ocsps)
                {
                    byte[] rId
                        = ocsp.TbsResponseData.ResponderID.Encode();
                    byte[] pAt
                        = ocsp.TbsResponseData.ProducedAt.Encode();

                    // A candidate must match the responder ID, the produced-at time and the hash.
                    // The loop stops at the first such candidate, so at most one survives.
                    if (Utils.AreEqual(rId, ocspResponderId)
                        && Utils.AreEqual(pAt, ocspProducedAt)
                        && Utils.CheckReference(OCSPRepHash, ocsp.Encode()).Code
                            == ResultCode.OK)
                    {
                        compatibleOcsps.Add(ocsp);
                        break;
                    }
                }

                // When there are no candidates at all, this mismatch message is skipped, and the
                // empty list instead fails below with the not-found message.
                if (ocsps.Count > 0)
                {
                    if (compatibleOcsps == null
                        || compatibleOcsps.Count < 1)
                    {
                        returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imza Dahilinde Sertifika İçin Referans değeri ile OCSP Verisi Eşleştirilemedi!", ResultCode.Failed);
                        return returnData;
                    }
                }
            }

            // This also catches a null candidate list outside the reference branch.
            if (compatibleOcsps == null
                || compatibleOcsps.Count < 1)
            {
                returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Sertifika İçin OCSP Verisi Bulunamadı!", ResultCode.Failed);
                return returnData;
            }

            if (controlTime.HasValue && controlTime.HasValue)
            {
                foreach (BasicOCSPResponse compatibleOcsp in compatibleOcsps)
                {
                    // A candidate is accepted when the control time is not later than producedAt
                    // plus two minutes, reading CompareDateTime as a compare result. For example,
                    // control time 10:00 accepts producedAt 09:59 (limit 10:01) and rejects
                    // producedAt 09:57 (limit 09:59).
                    var tDif = compatibleOcsp.TbsResponseData.ProducedAt.Value.AddMinutes(2);

                    if (Utils.CompareDateTime(controlTime.Value, tDif) < 1)
                    {
                        returnData.Data = compatibleOcsp.Encode();
                        returnData.Result.Code = ResultCode.OK;
                        returnData.Result.Message
                            = "Imzalama tarihine ilişkin ocsp verisi bulundu.";
                        return returnData;
                    }
                    else
                    {
                        // Each rejected candidate wraps the running result in another failure. A
                        // later accepted candidate still returns OK with the data set.
                        returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Alınan ocsp, Kontrol Tarihinden önce oluşturulmuş.!", ResultCode.Failed);
                    }
                }
            }
            else
            {
                // Without a control time, no candidate can be accepted.
                returnData.Result = ResultReturner.ReturnFailed(returnData.Result, "Imzalama tarihine ilişkin ocsp verisi bulunamadı!", ResultCode.Failed);
            }

            return returnData;
        }

        #endregion

        #region Constructor
        protected OcspFinderBase(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion

        #region Properties
        /// <summary>
        /// When a caller has put certificate bytes in FindArg, that certificate is searched for
        /// instead of the signer's. A new CertificateInfo is built on each read.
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
