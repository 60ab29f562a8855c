/*
 * Reads the CRLs embedded in the signature. Each full CertificateList in the signature info's CRL
 * values is re-encoded and decoded as a CertificateListLite, the form the base search matches on.
 * An empty value list gives an empty result.
 */
using System.Collections.Generic;
using ZalneRio;
using BelmeTo.Extras;
using BelmeTo.X509;
using BelmeTo;

namespace CalvoTec.Validation.Crl.Find
{
    internal class InternalCrlFinder : CrlFinderBase
    {
        protected override string message
        {
            get { return "Sil imza dahilinde aranıyor..."; }
        }

        protected override List<CertificateListLite> getData()
        {
            // CrlValues is enumerated directly, so it must be non-null when this finder is used.
            List<CertificateList> crlValues = signatureInfo.CrlValues;

            List<CertificateListLite> crlLiteValues = new List<CertificateListLite>();
            CertificateListLite lite = null;
            foreach (var crl in crlValues)
            {
                lite = new CertificateListLite();
                lite.Decode(crl.Encode());

                crlLiteValues.Add(lite);
            }

            return crlLiteValues;
        }

        internal InternalCrlFinder(SignatureInfo signatureInfo) : base(signatureInfo)
        {

        }
    }
}
