/*
 * Verifies the signature on a bare BasicOCSPResponse with the verification provider from the
 * checker's configuration, and returns the verifier's result unchanged.
 */
using ZalneRio;


namespace CalvoTec.Validation.Ocsp.Check
{
    class OcspSignatureChecker
        : SignatureCheckerBase
    {
        #region Constructor

        internal OcspSignatureChecker(SignatureInfo signatureInfo)
            : base(signatureInfo) { }

        #endregion

        #region SignatureCheckerBase Members

        /// OCSP'deki imzanýn doðruluðu kontrol ediliyor.
        public override Result Check(byte[] ocsp)
        {
            // The input must be BasicOCSPResponse bytes, not the full OCSPResponse envelope.
            BasicOcspResponseVerifier checker
                = new BasicOcspResponseVerifier(ocsp);

            return checker.Verify(Config.VerificationProvider);
        }

        #endregion
    }
}
