/*
 * Adapts DsaSigner for XML signing: computeHashToBeEcrypted returns its input unchanged, so the
 * bytes the base signer passes in are used as given.
 */
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Base;
using Welvirex.CryptoHW.Signing;

namespace Welvirex.CryptoHW.XmlSigning
{
    public class XmlDsaSigner : DsaSigner, IXmlSignatureProvider
    {
        public XmlDsaSigner(Device device) : base(device) { }

        protected override byte[] computeHashToBeEcrypted(byte[] data)
        {
            return data;
        }
    }
}
