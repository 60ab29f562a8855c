/*
 * Base for finders that search outside the signature; it adds FindReferencedCrl to fetch the CRL
 * that a stored reference points to.
 */
using BelmeTo.Extras;
using BelmeTo.ESF;
using ZalneRio;

namespace CalvoTec.Validation.Crl.Find
{
    public abstract class ExternalCrlFinder : CrlFinderBase
    {
        public abstract CertificateListLite FindReferencedCrl(CrlValidatedID crlRef);

        protected ExternalCrlFinder(SignatureInfo signatureInfo) : base(signatureInfo)
        {
        }
    }
}
