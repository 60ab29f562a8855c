/*
 * Downloads the CRL from the distribution points named in the certificate. The CRL distribution
 * points extension is decoded, and every name of every point is tried in order through the
 * configured CRL proxy. The first download that returns data is added to the local CRL store and
 * decoded into a one-element list. FindReferencedCrl downloads the same way and returns that CRL
 * only when its CRL number, issuer common name and ThisUpdate all match the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelmeTo.Extras;
using BelmeTo.X509;
using BelmeTo;
using BelmeTo.ESF;
using ZalneRio;
using ZalneRio.Parsing;
using ZalneRio.Config;
using ZalneRio.Common;
using System.Net;

namespace CalvoTec.Validation.Crl.Find
{
    internal class EshsCrlFinder : ExternalCrlFinder
    {
        protected override string message
        {
            get { return "Sil ESHS'de aranıyor..."; }
        }

        protected override List<CertificateListLite> getData()
        {
            byte[] crlData = downloadCRLFile(certificate);

            if (crlData == null)
                return null;

            CertificateListLite crlLite = new CertificateListLite();
            crlLite.Decode(crlData);

            return new List<CertificateListLite>(new CertificateListLite[]{ crlLite });
        }

        private byte[] downloadCRLFile(CertificateInfo certInfo)
        {
            Extension crlDistExtension = BelmeTo.Utils.GetExtensionByOid(certInfo.ToAsnCertificate().TbsCertificate.Extensions, CertificateExtensions.CRLDistributionPoints);

            // A certificate without the extension yields null, and getData then returns null.
            if (crlDistExtension == null)
                return null;

            CRLDistributionPoints crlDistPoints = new CRLDistributionPoints();
            crlDistPoints.Decode(crlDistExtension.ExtnValue.Octet);

            byte[] result = null;

            List <string> crlUrls = getCrlUrls(crlDistPoints);

            IWebProxy proxy = Config.GetCrlProxy();

            foreach(var url in crlUrls)
            {
                result = ZalneRio.Utils.DownloadFrom(url, proxy);
                // Stops at the first URL that returns non-null data; an empty array also ends the
                // loop and is then rejected below.
                if (result != null)
                    break;
            }

            if (result == null || result.Length == 0)
                return null;

            CrlStore store = new CrlStore(Config.VerificationProvider);
            WelvirexConfig.CopyConfig(this, store);
            // The downloaded CRL is stored before it is returned, so later store lookups can find
            // it.
            store.AddCrlFile(result);

            return result;
        }

        private List<string> getCrlUrls(CRLDistributionPoints crlDistributionPoints)
        {
            List<string> urls = new List<string>();
            foreach (DistributionPoint item in crlDistributionPoints)
            {
                DistributionPointParser dpp = new DistributionPointParser(item);
                // Every name of each distribution point is taken as a URL, with no filtering by
                // scheme.
                string[] nameList = dpp.DistributionPointName;

                urls.AddRange(nameList);
            }
            return urls;
        }

        public override CertificateListLite FindReferencedCrl(CrlValidatedID crlRef)
        {
            var crls = getData();
            if (crls == null || crls.Count < 1)
                return null;

            string crlNumber = Convert.ToBase64String(crlRef.CrlIdentifier.CrlNumber.Encode());
            string issuerCommonName = new NameParser(crlRef.CrlIdentifier.Crlissuer).GetString(X520Attributes.CommonName)[0];
            DateTime crlIssueTime = crlRef.CrlIdentifier.CrlIssuedTime.Value;

            var singleCrl = crls[0];
            // The reference's CRL number is encoded and then Base64-encoded, then compared with
            // the Base64 of the CRL number extension's octets. The checks are nested, so all three
            // must hold for the CRL to be returned.
            if (crlNumber == Convert.ToBase64String(singleCrl.TbsCertList.CrlExtensions[CrlExtensions.CrlNumber].ExtnValue.Octet))
                if (issuerCommonName == new NameParser(singleCrl.TbsCertList.Issuer).GetString(X520Attributes.CommonName)[0])
                    if (crlIssueTime == singleCrl.TbsCertList.ThisUpdate.Value)
                        return singleCrl;

            return null;
        }

        internal EshsCrlFinder(SignatureInfo signatureInfo) : base(signatureInfo)
        {

        }
    }
}
