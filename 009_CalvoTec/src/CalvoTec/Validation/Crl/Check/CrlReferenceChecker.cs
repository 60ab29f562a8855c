/*
 * Confirms that a CRL's bytes match one of the CRL hash references embedded in the signature. It
 * returns success at the first match and an Abort failure otherwise.
 */
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Logging;


namespace CalvoTec.Validation.Crl.Check
{
    class CrlReferenceChecker
        : ReferenceCheckerBase
    {
        public override Result Check(byte[] crl)
        {
            Result hashResult = null;
            if (signatureInfo.CrlReferences != null)
            {
                foreach (CRLListID crlLid
                    in signatureInfo.CrlReferences)
                {
                    for (int j = 0; j < crlLid.Crls.Count; ++j)
                    {
                        // Every CRL entry of every reference list is tried in turn. A non-OK
                        // result is kept only so the final failure can wrap the last attempt.
                        hashResult
                            = checkRefence(crlLid.Crls[j].CrlHash, crl);
                        if (hashResult.Code
                                == ResultCode.OK)
                        {
                            hashResult.Message
                                = "Sil dosyası için referans bilgisi imza dahilinde yer alıyor.";
                            return hashResult;
                        }
                    }
                }
            }

            // Reached with hashResult still null when the signature has no CRL references or its
            // reference lists name no CRLs.
            return ResultReturner.ReturnFailed(hashResult, "Sil dosyası için referans bilgisi bulunamadı!", ResultCode.Abort);
        }

        #region Constructor
        internal CrlReferenceChecker(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion
    }
}
