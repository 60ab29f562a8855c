/*
 * Verifies the signature of the BasicOCSPResponse held inside a full OCSPResponse envelope, using
 * the configured verification provider. The envelope is decoded first, and only its inner response
 * octets are passed to the verifier.
 */
using BelmeTo.X509;
using ZalneRio;
using BelmeTo;


namespace CalvoTec.Validation.Ocsp.Check
{
    class XmlOcspSignatureChecker
        : SignatureCheckerBase
    {
        #region Constructor

        internal XmlOcspSignatureChecker(SignatureInfo signatureInfo)
            : base(signatureInfo) { }

        #endregion

        #region SignatureCheckerBase Members

        public override Result Check(byte[] ocsp)
        {
            OCSPResponse ocspResponse
                = new OCSPResponse();
            ocspResponse.Decode(ocsp);

            BasicOcspResponseVerifier checker
                = new BasicOcspResponseVerifier(
                        ocspResponse.ResponseBytes.Response.Octet);

            return checker.Verify(Config.VerificationProvider);
        }

        #endregion
    }
}
