/*
 * Prepares OCSP validation for one certificate of a signature by giving the validation factory
 * base OCSP-specific checker and finder factories.
 */
using ZalneRio;
using CalvoTec.Validation.Ocsp.Check;
using CalvoTec.Validation.Ocsp.Find;

namespace CalvoTec.Validation.Ocsp
{
    internal class OcspValidationFactory : ValidationFactory
    {
        internal OcspValidationFactory(SignatureInfo signatureInfo, CertificateInfo currentCertificate)
            : base(signatureInfo, currentCertificate)
        {
            checkerFactory = new OcspCheckerFactory();
            finderFactory = new OcspFinderFactory();
        }


    }
}
