/*
 * Verifies the root certificate bytes with CertificateVerifier against the root store chosen for
 * the signature's level, using the configured verification provider. The verifier's outcome
 * becomes an inner result of a result whose own code stays Success.
 */
using ZalneRio;

namespace CalvoTec.Validation.Root.Check
{
    internal class RootCertificateSignatureChecker : RootCertificateCheckerBase
    {
        internal RootCertificateSignatureChecker(SignatureInfo signatureInfo)
            : base(signatureInfo)
        { }
        public override Result Check(byte[] data)
        {
            Result result = new Result(this, ResultCode.Success);

            CertificateInfo ci = new CertificateInfo(data);
            CalvoTec.Validation.Root.Store.RootCertificateStoreBase rootCertificateStore = CalvoTec.Validation.Root.Store.RootCertificateStoreFactory.CreateStore(signatureInfo);
            CertificateVerifier cv = new CertificateVerifier(ci, rootCertificateStore);
            result.AddInnerResult(cv.Verify(Config.VerificationProvider));
            return result;


        }
    }
}
