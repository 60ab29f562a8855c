/*
 * Looks up CRLs in the local CRL store. getData asks the store for the CRL file matching the
 * certificate and the signing time, wrapping a hit in a one-element list and returning null on a
 * miss. FindReferencedCrl looks up a stored CRL by the reference's Base64-encoded CRL number, the
 * issuer's first common name and the issue time. Each call builds a new store and copies this
 * finder's config into it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneRio;
using ZalneRio.Config;
using BelmeTo.Extras;
using BelmeTo.ESF;
using ZalneRio.Parsing;
using BelmeTo.X509;
using BelmeTo;

namespace CalvoTec.Validation.Crl.Find
{
    internal class CrlStoreFinder : ExternalCrlFinder
    {
        protected override string message
        {
            get { return "Sil store'da aranıyor..."; }
        }

        protected override List<CertificateListLite> getData()
        {
            CrlStore store = new CrlStore();
            WelvirexConfig.CopyConfig(this, store);

            var crlLite = store.FindCrlFile(certificate, signatureInfo.GetSigningTime());

            if (crlLite == null)
                return null;

            return new List<CertificateListLite>(new CertificateListLite[]{ crlLite });
        }

        public override CertificateListLite FindReferencedCrl(CrlValidatedID crlRef)
        {
            CrlStore store = new CrlStore();
            WelvirexConfig.CopyConfig(this, store);

            string crlNumber = Convert.ToBase64String(crlRef.CrlIdentifier.CrlNumber.Encode());
            // Only the first common name of the referenced issuer is used as the lookup key.
            string issuerCommonName = new NameParser(crlRef.CrlIdentifier.Crlissuer).GetString(X520Attributes.CommonName)[0];
            DateTime crlIssueTime = crlRef.CrlIdentifier.CrlIssuedTime.Value;
            return store.GetCrl(crlNumber, issuerCommonName, crlIssueTime);
        }

        internal CrlStoreFinder(SignatureInfo signatureInfo) : base(signatureInfo)
        {

        }
    }
}
