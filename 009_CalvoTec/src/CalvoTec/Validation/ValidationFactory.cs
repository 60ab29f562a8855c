/*
 * Abstract factory that pairs a finder with a set of checkers for one revocation source.
 * CreateFactory picks the CRL or OCSP subclass from the ValidationType and returns null for any
 * other type. The constructor only stores the signature and certificate that both Create methods
 * pass on, so each subclass has to fill in checkerFactory and finderFactory itself.
 */
using ZalneRio.Config;
using ZalneRio.Ocsp;
using ZalneRio;

namespace CalvoTec.Validation
{
    abstract class ValidationFactory
    {
        protected ICheckerFactory checkerFactory;

        protected IFinderFactory finderFactory;

        protected SignatureInfo signatureInfo;

        protected CertificateInfo currentCertificate;
    
        public IChecker[] CreateCheckers()
        {
            return checkerFactory.CreateCheckers(signatureInfo, currentCertificate);
        }

        public IFinder CreateFinder(WelvirexConfig config)
        {
            // The finder factories choose the finder chain from the configuration's options.
            ((IConfigurable)finderFactory).Config = config;
            // finderFactory must implement IConfigurable, or the cast above throws
            // InvalidCastException.
            return finderFactory.CreateFinder(signatureInfo);
        }

        protected ValidationFactory(SignatureInfo signatureInfo, CertificateInfo currentCertificate)
        {
            this.signatureInfo = signatureInfo;
            this.currentCertificate = currentCertificate;
        }

        public static ValidationFactory CreateFactory(ValidationType type, SignatureInfo signatureInfo, CertificateInfo currentCertificate)
        {
            switch (type)
            {
                case ValidationType.Crl:
                    return new CalvoTec.Validation.Crl.CrlValidationFactory(signatureInfo, currentCertificate);
                case ValidationType.Ocsp:
                    return new CalvoTec.Validation.Ocsp.OcspValidationFactory(signatureInfo, currentCertificate);
                default:
                    return null;
            }
        }
    }

}
