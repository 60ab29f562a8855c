/*
 * Reference check for XML signatures, whose OCSP data arrives as a full OCSPResponse envelope. The
 * inner BasicOCSPResponse is decoded to get the responder ID and produced-at time, and each
 * signature reference is matched on both. For a match, the stored hash is checked against the
 * envelope bytes as passed in. The first passing reference yields OK; otherwise the result is
 * Failed.
 */
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.X509;
using ZalneRio;
using System.Collections.Generic;

namespace CalvoTec.Validation.Ocsp.Check
{
    class XmlOcspReferenceChecker
        : ReferenceCheckerBase
    {
        public override Result Check(byte[] ocsp)
        {
            Result checkResult = null;

            OCSPResponse ocspResponse = new OCSPResponse();
            ocspResponse.Decode(ocsp);

            BasicOCSPResponse basicOcsp = new BasicOCSPResponse();
            // The basic response sits as octets inside the envelope's ResponseBytes and needs its
            // own decode.
            basicOcsp.Decode(ocspResponse.ResponseBytes.Response.Octet);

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
                        // The comparison form is chosen by the responder ID type of the reference,
                        // and resId is recomputed for each entry to fit that form.
                        if (olid.OcspResponses[i].OcspIdentifier
                                .OcspResponderID.Type
                            == ResponderIdType.ByKey)
                        {
                            // For a by-key responder, only the raw key-hash octets of both sides
                            // are compared, so the wrapper encoding does not matter.
                            resIdRef
                                = ((AsnOctetString)((AsnChoice)olid.OcspResponses[i].OcspIdentifier.OcspResponderID).Value as KeyHash).Octet;
                            resId
                                = ((AsnOctetString)((AsnChoice)basicOcsp.TbsResponseData.ResponderID).Value as KeyHash).Octet;
                        }
                        else
                        {
                            // Otherwise the reference's chosen value is encoded alone, while the
                            // response side is encoded as a whole responder ID.
                            resIdRef
                                = ((AsnChoice)olid.OcspResponses[i].OcspIdentifier.OcspResponderID).Value.Encode();
                            resId
                                = ((AsnType)basicOcsp.TbsResponseData.ResponderID).Encode();
                        }
                        pAtRef
                            = ((AsnType)olid.OcspResponses[i].OcspIdentifier.ProducedAt).Encode();

                        if (ZalneRio.Utils.AreEqual(resId, resIdRef)
                            && ZalneRio.Utils.AreEqual(pAt, pAtRef))
                        {
                            // The hash covers the whole envelope bytes, not just the inner basic
                            // response.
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

            checkResult
                = new Result(this, "Ocsp verisi için referans bilgisi bulunamadı!", ResultCode.Failed);
            return checkResult;
        }

        #region Constructor
        internal XmlOcspReferenceChecker(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion
    }
}
