/*
 * Sets up CRL validation for one certificate of a signature by giving the shared validation base a
 * CRL checker factory and a CRL finder factory.
 */
using ZalneRio;
using ZalneRio.Logging;
using CalvoTec.Validation.Crl.Check;
using CalvoTec.Validation.Crl.Find;


namespace CalvoTec.Validation.Crl
{
    class CrlValidationFactory
        : ValidationFactory
    {
        #region Constructor

        internal CrlValidationFactory(SignatureInfo signatureInfo, CertificateInfo currentCert)
            : base(signatureInfo, currentCert)
        {
            this.checkerFactory
                = new CrlCheckerFactory();
            this.finderFactory
                = new CrlFinderFactory();
        }

        #endregion
    }
}
