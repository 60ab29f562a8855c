/*
 * Creates a single finder from the given signature information.
 */
using ZalneRio;

namespace CalvoTec.Validation
{
    internal interface IFinderFactory
    {
        IFinder CreateFinder(SignatureInfo signatureInfo);
    }
}
