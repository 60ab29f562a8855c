/*
 * Chooses the checkers run on an OCSP response found for a signature. A signature checker always
 * comes first. XML signatures get variants that first unwrap the full OCSPResponse envelope, while
 * other signatures work on bare BasicOCSPResponse bytes. XML timestamp signatures stop after the
 * signature check; for the seven types ESC, the ESX variants and ESA, a reference checker of the
 * matching form is added. Config falls back to the shared default until a caller sets one.
 */
using System.Collections.Generic;

using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Logging;


namespace CalvoTec.Validation.Ocsp.Check
{
    class OcspCheckerFactory
        : ICheckerFactory, IConfigurable
    {
        private WelvirexConfig config;
        #region IConfigurable Members
        public WelvirexConfig Config
        {
            get
            {
                if (config == null)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                else
                {
                    return config;
                }
            }
            set
            {
                this.config = value;
            }
        }
        #endregion


        #region ICheckerFactory Members

        public IChecker[] CreateCheckers(SignatureInfo signatureInfo, CertificateInfo currCertificate)
        {
            List<IChecker> checkers = new List<IChecker>();
            SignatureType signatureType = signatureInfo.SignatureType;

            // This XML/non-XML split matches the finders: XML finders return encoded OCSPResponse
            // envelopes, while the non-XML search returns encoded basic responses.
            if (signatureInfo is XmlSignatureInfo)
            {
                checkers.Add(
                    new XmlOcspSignatureChecker(signatureInfo));
            }
            else
            {
                checkers.Add(
                    new OcspSignatureChecker(signatureInfo));
            }

            // This test comes after the signature checker is added, so timestamp signatures are
            // still signature-checked.
            if (signatureInfo is XmlTimeStampSignatureInfo)
            {
                return checkers.ToArray();
            }

            if (signatureType == SignatureType.ESC
                || signatureType == SignatureType.ESX_T1
                || signatureType == SignatureType.ESX_T2
                || signatureType == SignatureType.ESX_L
                || signatureType == SignatureType.ESX_L_T1
                || signatureType == SignatureType.ESX_L_T2
                || signatureType == SignatureType.ESA)
            {
                if (signatureInfo is XmlSignatureInfo)
                {
                    checkers.Add(
                        new XmlOcspReferenceChecker(signatureInfo));
                }
                else
                {
                    checkers.Add(
                        new OcspReferenceChecker(signatureInfo));
                }
            }

            return checkers.ToArray();
        }

        #endregion
    }
}
