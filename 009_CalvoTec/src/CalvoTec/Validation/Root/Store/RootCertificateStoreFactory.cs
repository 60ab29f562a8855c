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
        /// CAdES signatures use the configured external store. XAdES signatures use the
        /// certificates carried in the signature, unless this is the last XML timestamp.
        /// </summary>
        internal static RootCertificateStoreBase CreateStore(SignatureInfo signatureInfo)
        {
            switch (signatureInfo.SignatureType)
            {
                case SignatureType.CAdES:
                case SignatureType.CAdESA:
                case SignatureType.CAdESC:
                case SignatureType.CAdEST:
                case SignatureType.CAdESXLong:
                    return ExternalRootCertificateStore.Instance;
                case SignatureType.XAdES:
                case SignatureType.XAdEST:
                case SignatureType.XAdESXLong:
                case SignatureType.XAdESXL:
                    if (signatureInfo is XmlTimeStampSignatureInfo && ((XmlTimeStampSignatureInfo)signatureInfo).IsLastTS)
                        return ExternalRootCertificateStore.Instance;
                    return new InternalRootCertificateStore(signatureInfo);
                default:
                    return ExternalRootCertificateStore.Instance;
            }
        }
    }
}
