/*
 * Looks up an OCSP response for a certificate in the local OCSP store and hands it on as a
 * one-element list, or null when the store has none. This finder's settings are copied into the
 * store before the lookup.
 */
using System;
using System.Collections.Generic;

using BelmeTo;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Http;
using ZalneRio.Logging;
using ZalneRio.Parsing;
using CalvoTec.Ocsp;


namespace CalvoTec.Validation.Ocsp.Find
{
    class OcspStoreFinder
        : ExternalOcspFinder
    {
        #region Constructor

        internal OcspStoreFinder(SignatureInfo signatureInfo)
            : base(signatureInfo) { }

        #endregion

        #region ExternalOcspFinder Members

        protected override List<BasicOCSPResponse> getData()
        {
            OcspStore OcspStore = new OcspStore();
            WelvirexConfig.CopyConfig(this, OcspStore);

            // The store is searched with the certificate under check (FindArg, else the signer
            // certificate) and the signing time, not the control time.
            DateTime signingTime = signatureInfo.GetSigningTime();

            BasicOCSPResponse ocsp
                = OcspStore.GetOcsp(
                        certificate,
                            signingTime);
            if (ocsp == null)
            {
                return null;
            }
            else
            {
                // The list holds exactly this one response, so any later search sees a single
                // candidate.
                return new List<BasicOCSPResponse>(new BasicOCSPResponse[] { ocsp });
            }
        }

        protected override string message
        {
            get
            {
                return "OCSP cevabı store'da aranıyor...";
            }
        }

        #endregion
    }
}
