/*
 * Builds a set of checkers for one signature and certificate pair.
 */
using ZalneRio;

namespace CalvoTec.Validation
{
    internal interface ICheckerFactory
    {
        IChecker[] CreateCheckers(SignatureInfo signatureInfo, CertificateInfo certificate);
    }
}
