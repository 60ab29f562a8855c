/*
 * Returns an ISignatureProvider for the signer described by a CertificateInfo.
 */
using ZalneRio.Providers.Signature;

namespace ZalneRio
{
    public interface ISignatureProviderFactory
    {
        ISignatureProvider GetInstance(CertificateInfo certificateInfo);
    }
}
