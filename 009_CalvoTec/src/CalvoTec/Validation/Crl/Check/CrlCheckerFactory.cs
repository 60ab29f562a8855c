/*
 * Builds the ordered list of checkers applied to a CRL found for a signature. A signature checker
 * always comes first, and a reference checker follows for the seven signature types listed below.
 * XML timestamp signatures get the signature check only. The Config property holds settings a
 * caller hands in and falls back to the shared default when none were set.
 */
using System.Collections.Generic;

using ZalneRio;
using ZalneRio.Config;


namespace CalvoTec.Validation.Crl.Check
{
    class CrlCheckerFactory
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

        public IChecker[] CreateCheckers(SignatureInfo signatureInfo, CertificateInfo certificate)
        {
            List<IChecker> checkers = new List<IChecker>();
            checkers.Add(
                new CrlSignatureChecker(signatureInfo, certificate));

            // Timestamp signatures stop here, even when their type is in the list below.
            if (signatureInfo is XmlTimeStampSignatureInfo)
            {
                return checkers.ToArray();
            }

            SignatureType signatureType = signatureInfo.SignatureType;
            // Only these seven types get a reference check; BES, EST and any other type are
            // checked by signature alone.
            if (signatureType == SignatureType.ESC
                || signatureType == SignatureType.ESX_T1
                || signatureType == SignatureType.ESX_T2
                || signatureType == SignatureType.ESX_L
                || signatureType == SignatureType.ESX_L_T1
                || signatureType == SignatureType.ESX_L_T2
                || signatureType == SignatureType.ESA)
            {
                checkers.Add(
                    new CrlReferenceChecker(signatureInfo));
            }

            return checkers.ToArray();
        }

        #endregion
    }
}
