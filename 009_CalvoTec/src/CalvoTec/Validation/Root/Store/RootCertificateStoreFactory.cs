using ZalneRio;
using ZalneRio.Parsing;

namespace CalvoTec.Validation.Root.Store
{
    internal class RootCertificateStoreFactory
    {
        public RootCertificateStoreFactory()
        {
        }

        internal static RootCertificateStoreBase DefaultStore
        {
            get
            {
                return ExternalRootCertificateStore.Instance;
            }
        }

        /// <summary>
        /// Levels without certificate values use the configured external store. Levels that carry
        /// certificate values (X-Long and above) use the certificates carried in the signature,
        /// unless this is the last XML timestamp.
        /// </summary>
        internal static RootCertificateStoreBase CreateStore(SignatureInfo signatureInfo)
        {
            switch (signatureInfo.SignatureType)
            {
                case SignatureType.BES:
                case SignatureType.ESC:
                case SignatureType.ESX_T1:
                case SignatureType.EST:
                case SignatureType.ESX_T2:
                    return ExternalRootCertificateStore.Instance;
                case SignatureType.ESX_L:
                case SignatureType.ESX_L_T1:
                case SignatureType.ESX_L_T2:
                case SignatureType.ESA:
                    if (signatureInfo is XmlTimeStampSignatureInfo && ((XmlTimeStampSignatureInfo)signatureInfo).IsLastTS)
                        return ExternalRootCertificateStore.Instance;
                    return new InternalRootCertificateStore(signatureInfo);
                default:
                    return ExternalRootCertificateStore.Instance;
            }
        }
    }
}
