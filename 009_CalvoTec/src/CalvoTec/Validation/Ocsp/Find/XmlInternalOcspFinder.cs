/*
 * Supplies the OCSP responses already embedded in an XML signature or XML timestamp, without any
 * network or store access, for the XML base search to filter.
 */
using System.Collections.Generic;

using BelmeTo.X509;
using ZalneRio;


namespace CalvoTec.Validation.Ocsp.Find
{
    class XmlInternalOcspFinder
        : XmlOcspFinderBase
    {
        #region Constructor

        internal XmlInternalOcspFinder(SignatureInfo signatureInfo)
            : base(signatureInfo) { }

        #endregion

        #region ExternalOcspFinder Members

        protected override List<OCSPResponse> getData()
        {
            // The timestamp case is tested first and reads the timestamp's own embedded values.
            if (signatureInfo is XmlTimeStampSignatureInfo)
            {
                return (signatureInfo as XmlTimeStampSignatureInfo).OcspValuesNB;
            }
            else
            {
                return (signatureInfo as XmlSignatureInfo).OcspValuesNB;
            }
        }

        protected override string message
        {
            get
            {
                return "OCSP cevabı imza dahilinde aranıyor...";
            }
        }

        #endregion
    }
}
