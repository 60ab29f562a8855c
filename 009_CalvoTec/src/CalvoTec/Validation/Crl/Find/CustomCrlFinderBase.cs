/*
 * Base for user-supplied CRL finders. It is built without a signature info, and Clone lets the
 * factory make a fresh copy for each signature.
 */
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Crl.Find
{
    public abstract class CustomCrlFinderBase : ExternalCrlFinder
    {
        public abstract CustomCrlFinderBase Clone();

        public CustomCrlFinderBase() : base(null)
        {
        }

    }
}
