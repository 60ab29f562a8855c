/*
 * Chooses which root certificate checks run for a signature: always a signature check, plus a
 * references check for levels that carry certificate references.
 */
using System.Collections.Generic;
using ZalneRio;

namespace CalvoTec.Validation.Root.Check
{
    internal static class RootCertificateCheckerFactory
    {

        /// <summary>
        /// An empty set, so callers that ask for the defaults get no checks.
        /// </summary>
        internal static IChecker[] DefaultCheckers
        {
            get
            {
                return new IChecker[] { };
            }
        }
        internal static IChecker[] CreateCheckers(SignatureInfo signatureInfo)
        {

            List<IChecker> checkers = new List<IChecker>();

            checkers.Add(new RootCertificateSignatureChecker(signatureInfo));

            // Example: a non-XML ESX_L signature gets the signature check and
            // RootCertificateReferencesChecker. An XML one of the same level gets the XML variant.
            // Any level not listed gets only the signature check.
            switch (signatureInfo.SignatureType)
            {

                case SignatureType.ESC:
                case SignatureType.ESX_T1:
                case SignatureType.ESX_T2:
                case SignatureType.ESX_L:
                case SignatureType.ESX_L_T1:
                case SignatureType.ESX_L_T2:
                case SignatureType.ESA:


                    // XML timestamp signature infos get no references check at all.
                    if (!(signatureInfo is XmlTimeStampSignatureInfo))
                    {
                        if (signatureInfo is XmlSignatureInfo)
                        {
                            checkers.Add(new XmlRootCertificateReferencesChecker(signatureInfo));
                        }
                        else
                        {

                            checkers.Add(new RootCertificateReferencesChecker(signatureInfo));
                        }
                    }

                    break;
                default:
                    break;
            }

            return checkers.ToArray();
        }



    }
}
