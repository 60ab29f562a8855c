/*
 * Base for OCSP validators; it only passes the signature information down.
 */
using ZalneRio;

namespace CalvoTec.Validation.Ocsp
{
    internal abstract class OcspValidatorBase : ValidatorBase
    {
        protected OcspValidatorBase(SignatureInfo signatureInfo)
            : base(signatureInfo)
        {
        }


    }
}
