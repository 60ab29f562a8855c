/*
 * Supplies CRLs that come embedded in a PDF signature to a CRL finder base class, decoding each
 * DER byte array into a CertificateListLite on demand. FindReferencedCrl decodes the whole list
 * again on every call and returns the first CRL whose number, issuer and issue time all equal
 * those in a CRL reference. Clone shares the list, and setCrlsFromPades replaces the list that the
 * next lookup reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalvoTec.Validation;
using CalvoTec.Validation.Crl;
using CalvoTec.Validation.Crl.Find;
using BelmeTo;
using BelmeTo.Extras;
using ZalveRia;
using BelmeTo.X509;
using ZalneRio.Parsing;
using BelmeTo.ESF;

namespace tr.com.welvirex.eimza.api.pdfimza
{
    public class PdfCrlFinder : CustomCrlFinderBase
    {
        /// <summary>
        /// Raw DER CRLs. When this is null, getData yields an empty list and FindReferencedCrl
        /// returns null.
        /// </summary>
        List<byte[]> padesCrls;

        public PdfCrlFinder(List<byte[]> padesCrls)
        {
            this.padesCrls = padesCrls;
        }

        protected override String message
        {
            get { return "Sil Ozel de Aranıyor"; }
        }

        public void setCrlsFromPades(List<byte[]> fromPades)
        {
            padesCrls = fromPades;
        }
        protected override List<CertificateListLite> getData()
        {
            DateTime signTime = signatureInfo.GetSigningTime();
            String serialNo = Convert.ToBase64String(BelmeTo.Utils.GetExtensionByOid(this.certificate.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.35").ExtnValue.Octet);
            List<byte[]> derCrls = this.padesCrls;
            List<CertificateListLite> crlList = new List<CertificateListLite>();
            if (derCrls == null) return crlList;

            CertificateListLite li = null;
            // Null entries are skipped. Any other entry must decode as a CRL, and an error from
            // Decode is not caught here.
            foreach (byte[] crlBytes in derCrls)
            {
                if (crlBytes != null)
                {
                    li = new CertificateListLite();
                    li.Decode(crlBytes);
                    crlList.Add(li);
                }
            }
            return crlList;
        }
        public override CertificateListLite FindReferencedCrl(CrlValidatedID crlRef)
        {
            List<CertificateListLite> req = this.getData();
            if (req == null || req.Count < 1)
                return null;
            String refSerial = Convert.ToBase64String(crlRef.CrlIdentifier.CrlNumber.Encode());
            String refIssuer = new NameParser(crlRef.CrlIdentifier.Crlissuer).GetString("2.5.4.3")[0];
            DateTime refIssueTime = crlRef.CrlIdentifier.CrlIssuedTime.Value;
            foreach (CertificateListLite clite in req)
            {
                if (refSerial == Convert.ToBase64String(clite.TbsCertList.CrlExtensions["2.5.29.20"].ExtnValue.Octet) && refIssuer == new NameParser(clite.TbsCertList.Issuer).GetString("2.5.4.3")[0] && refIssueTime == clite.TbsCertList.ThisUpdate.Value)
                    return clite;
            }
            return null;
        }

        public override CustomCrlFinderBase Clone()
        {
            // The clone gets the same list reference, so later changes to that list are seen by
            // both finders.
            return new PdfCrlFinder(padesCrls);
        }
    }
}
