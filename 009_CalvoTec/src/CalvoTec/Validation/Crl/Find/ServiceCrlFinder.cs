/*
 * Asks a CRL web service at the configured URL for CRLs. getData sends the certificate's raw bytes
 * and the signing time, then decodes each non-null DER CRL returned, giving an empty list when the
 * service returns nothing. FindReferencedCrl sends the reference's Base64 CRL number, the issuer's
 * first common name and the issue time. It decodes the single CRL returned, or returns null when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelmeTo.Extras;
using ZalneRio;
using BelmeTo;
using BelmeTo.ESF;
using ZalneRio.Parsing;
using CalvoTec.Crl.WebService;

namespace CalvoTec.Validation.Crl.Find
{
    internal class ServiceCrlFinder : ExternalCrlFinder
    {
        protected override string message
        {
            get { return "Sil serviste aranıyor..."; }
        }

        protected override List<CertificateListLite> getData()
        {
            Byte[][] derCrls = null;
            // The service client is disposed once the call returns.
            using (var ws = new CrlService())
            {
                ws.Url = Config.CrlWebServiceUrl;
                derCrls = ws.GetCrls(certificate.RawData, signatureInfo.GetSigningTime());
            }

            List<CertificateListLite> result = new List<CertificateListLite>();
            // A null reply yields an empty list here, whereas the store and ESHS finders return
            // null on a miss.
            if (derCrls == null)
                return result;

            CertificateListLite tempCrl = null;
            foreach (var derCrl in derCrls)
            {
                // Null entries in the reply are skipped instead of being decoded.
                if (derCrl == null)
                    continue;

                tempCrl = new CertificateListLite();
                tempCrl.Decode(derCrl);
                result.Add(tempCrl);
            }

            return result;
        }

        public override CertificateListLite FindReferencedCrl(CrlValidatedID crlRef)
        {
            CrlService ws = new CrlService();
            ws.Url = Config.CrlWebServiceUrl;

            string crlNumber = Convert.ToBase64String(crlRef.CrlIdentifier.CrlNumber.Encode());
            string issuerCommonName = new NameParser(crlRef.CrlIdentifier.Crlissuer).GetString(X520Attributes.CommonName)[0];
            DateTime crlIssueTime = crlRef.CrlIdentifier.CrlIssuedTime.Value;

            byte[] crl = ws.FindReferencedCrl(crlNumber, issuerCommonName, crlIssueTime);
            if (crl == null)
                return null;

            CertificateListLite retCrl = new CertificateListLite();
            retCrl.Decode(crl);

            return retCrl;
        }

        internal ServiceCrlFinder(SignatureInfo signatureInfo) : base(signatureInfo)
        {

        }
    }
}
