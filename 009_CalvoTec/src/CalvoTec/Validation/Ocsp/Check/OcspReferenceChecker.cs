/*
 * Checks that a bare BasicOCSPResponse is one the signature references. A reference entry is used
 * only when its responder ID and produced-at time encode to the same bytes as those of the
 * response. For such an entry, the stored hash is then checked against the response bytes. The
 * first entry passing both tests gives OK; anything else gives a Failed result.
 */
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Logging;
using System.Collections.Generic;


namespace CalvoTec.Validation.Ocsp.Check
{
    class OcspReferenceChecker
        : ReferenceCheckerBase
    {
        public override Result Check(byte[] ocsp)
        {
            Result checkResult = null;

            BasicOCSPResponse basicOcsp = new BasicOCSPResponse();
            basicOcsp.Decode(ocsp);

            // Both fields are compared in encoded form, so the match is byte for byte.
            byte[] resId
                = ((AsnType)basicOcsp.TbsResponseData.ResponderID).Encode();
            byte[] pAt
                = ((AsnType)basicOcsp.TbsResponseData.ProducedAt).Encode();

            byte[] resIdRef = null;
            byte[] pAtRef = null;

            List<OcspListID> olidList
                = this.signatureInfo.OcspReferences;
            if (olidList != null)
            {
                foreach (OcspListID olid
                    in olidList)
                {
                    for (int i = 0; i < olid.OcspResponses.Count; ++i)
                    {
                        resIdRef
                            = ((AsnType)olid.OcspResponses[i].OcspIdentifier.OcspResponderID).Encode();
                        pAtRef
                            = ((AsnType)olid.OcspResponses[i].OcspIdentifier.ProducedAt).Encode();

                        // An entry whose identity matches but whose hash fails does not end the
                        // search; later entries in any list may still match.
                        if (ZalneRio.Utils.AreEqual(resId, resIdRef)
                            && ZalneRio.Utils.AreEqual(pAt, pAtRef))
                        {
                            checkResult
                                = checkRefence(olid.OcspResponses[i].OcspRepHash, ocsp);
                            if (checkResult.Code
                                    == ResultCode.OK)
                            {
                                checkResult.Message
                                    = "Ocsp verisi için referans bilgisi imza dahilinde yer alıyor.";
                                return checkResult;
                            }
                        }
                    }
                }
            }

            // Unlike the CRL reference check, a miss is reported as Failed rather than Abort, and
            // no earlier hash result is carried along.
            checkResult
                = new Result(this, "Ocsp verisi için referans bilgisi bulunamadı!", ResultCode.Failed);
            return checkResult;
        }

        #region Constructor
        internal OcspReferenceChecker(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion
    }
}
