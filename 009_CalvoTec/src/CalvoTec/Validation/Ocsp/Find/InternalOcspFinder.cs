/*
 * Supplies the OCSP responses already embedded in the signature by returning the signature info's
 * OcspValues list itself, with no network access.
 */
using System.Collections.Generic;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Validation.Ocsp.Find
{
    internal class InternalOcspFinder : OcspFinderBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal InternalOcspFinder(SignatureInfo signatureInfo) : base(signatureInfo){}

        protected override List<BelmeTo.X509.BasicOCSPResponse> getData()
        {
            return signatureInfo.OcspValues;
        }

        protected override string message
        {
            get { return "OCSP cevabı imza dahilinde aranıyor..."; }
        }
    }
}
