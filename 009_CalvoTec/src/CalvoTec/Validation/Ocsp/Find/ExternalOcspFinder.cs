/*
 * Base type the external factory chains; it adds nothing to OcspFinderBase.
 */
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Validation.Ocsp.Find
{
    internal abstract class ExternalOcspFinder : OcspFinderBase
    {
        protected ExternalOcspFinder(SignatureInfo signatureInfo) : base(signatureInfo){}

    }
}
