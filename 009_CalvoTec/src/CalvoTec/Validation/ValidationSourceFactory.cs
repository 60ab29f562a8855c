using CalvoTec.Validation.Crl;
using ZalneRio;
using CalvoTec.Validation.Ocsp;
using ZalneRio.Config;

namespace CalvoTec.Validation
{
    static class ValidationSourceFactory
    {
        internal static ValidationSource CreateValidationSource(ValidationType type, SignatureInfo signatureInfo, CertificateInfo currentCertificate, WelvirexConfig config)
        {
            ValidationSource vs = null;
            switch (type)
            {
                case ValidationType.Crl:
                    vs = new CrlSource(signatureInfo);
                    break;
                case ValidationType.Ocsp:
                    vs = new OcspSource(signatureInfo);
                    break;
                // RootCertificate leaves vs null, so the Build call below throws.
                case ValidationType.RootCertificate:
                    break;
            }
            // Builds from the matching factory; the type must be Crl or Ocsp. The caller's
            // configuration is set first, since the finder chain follows its options.
            vs.Config = config;
            vs.Build(ValidationFactory.CreateFactory(type, signatureInfo, currentCertificate));
            return vs;
        }
    }

}
