/*
 * Builds a per-signature root store from the certificates carried in the signature, keyed by
 * subject key identifier. When two certificates share a key, the first listed is kept.
 */
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation.Root.Store
{
    internal class InternalRootCertificateStore : RootCertificateStoreBase
    {
        internal InternalRootCertificateStore(SignatureInfo signatureInfo)
            : base()
        {
            foreach (CertificateInfo ci in signatureInfo.CertificateValues)
            {
                string ski = GetSKIString(ci.ToAsnCertificate());
                if (!subCertMap.ContainsKey(ski))
                {
                    subCertMap.Add(ski, ci);
                }
            }
        }

        internal override string GetStoreType()
        {
            return "ARSIV";
        }
    }
}
