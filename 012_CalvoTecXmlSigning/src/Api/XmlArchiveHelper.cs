using System;
using System.IO;
using CalvoTec.Archive;
using ZalneRio;
using ZalneRio.Config;
using System.Xml;
using ZalneRio.Parsing;
using BelmeTo.Extras;
using System.Collections.Generic;
using BelmeTo.X509;
using System.Security.Cryptography.Xml;
using CalvoTec.TimeStamp;
using BelmeTo;

namespace CalvoTec.XmlSigning.Api
{
    public sealed partial class XmlArchiveHelper : ArchiveHelper
    {
        /// <summary>
        /// Sets Config to the default configuration. The XmlArchiveCollector instances below are
        /// built from Config, but the MinimizeLargeXMLFiles checks read
        /// WelvirexConfig.DefaultConfig directly, so assigning a different Config later does not
        /// change that switch.
        /// </summary>
        public XmlArchiveHelper()
        {
            Config = WelvirexConfig.DefaultConfig;
        }

        /// <summary>
        /// Timestamps the canonical SignatureValue element and stores the token in a newly appended
        /// SignatureTimeStamp, so each call adds one more SignatureTimeStamp. If the timestamp
        /// result is not OK, the method throws before the signature has been changed, because up to
        /// that point only a detached copy or read-only queries are involved.
        /// </summary>
        public void AddSignatureTimeStamp(XmlArchiveManager xmlImza, ITsHandler tsHandler)
        {
            // The ds, xades and xades141 prefixes exist only for the XPath queries. They need not
            // match the prefixes written in the document, because XPath matches on namespace URI.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);

            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            XmlNode documentNode = null;
            XmlNodeList signatureValueElemanCoklari;
            byte[] esasUzerindendamgasidegeri;
            TimeStampResult tsResult;

            // When the signature is the document root, it is queried in place. Otherwise it is
            // deep-copied into a fresh XmlDocument, so the node set is taken from a tree that
            // holds only the signature. Here this happens whatever MinimizeLargeXMLFiles says.
            if (xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
            {
                documentNode = (XmlNode)xmlImza.SignatureElement;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.RemoveAll();
                documentNode = doc.ImportNode((XmlNode)xmlImza.SignatureElement, true);
                // Namespace declarations made on the host root are copied onto the imported
                // signature, so prefixes that were in scope at the original position still resolve
                // and canonicalize to the same bytes. The declaration of the signature's own prefix
                // is skipped: the signature binds that one itself.
                foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                {
                    // Example: a root carrying xmlns:a and xmlns:ds, with an imported signature
                    // whose prefix is ds, gives the skip name "xmlns:ds", so only xmlns:a is
                    // copied. An unprefixed signature skips the plain "xmlns" declaration instead.
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != (documentNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + documentNode.Prefix))
                    {
                        XmlAttribute attributeClone = doc.CreateAttribute(attribute.Name);
                        attributeClone.Value = attribute.Value;
                        documentNode.Attributes.Append(attributeClone);
                    }
                }
                // Appending the copy makes it the new document's root, so during canonicalization
                // it has no ancestors besides the document and only the copied namespace
                // declarations add to its scope.
                doc.AppendChild(documentNode);
            }

            // descendant-or-self::node() takes the element with its text and child nodes.
            // Attributes are not on that axis, so //@* adds them, and the union is the node set
            // that C14N renders. An empty result means the signature has no ds:SignatureValue
            // child.
            signatureValueElemanCoklari = documentNode.SelectNodes("./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*", nsMgr);

            if (signatureValueElemanCoklari.Count == 0)
                throw new Exception("SignatureValue elemanı bulunamadı.");

            // The parameterless XmlDsigC14NTransform is inclusive canonicalization without
            // comments, so any comment nodes in the selection do not reach the hashed bytes.
            XmlDsigC14NTransform xmlTransformations = new XmlDsigC14NTransform();
            xmlTransformations.LoadInput(signatureValueElemanCoklari);

            // GetOutput(typeof(Stream)) returns a MemoryStream here. ToArray copies its whole
            // content regardless of the stream position.
            esasUzerindendamgasidegeri = ((MemoryStream)xmlTransformations.GetOutput(typeof(Stream))).ToArray();
            // TimeStamper receives the canonical bytes and the handler's own digestor. Result.Code
            // reports the outcome and Data holds the token bytes that are base64-encoded below.
            tsResult = new TimeStamper(tsHandler, tsHandler.Digestor).GetTimeStampValue(esasUzerindendamgasidegeri);

            if (tsResult.Result.Code != ResultCode.OK)
            {
                throw new Exception("Failed To Add Signature TS");
            }

            // findObjectNode prefers a ds:Object that already holds QualifyingProperties. Failing
            // that, SelectOrAppendElement reuses the first ds:Object child of any kind, or appends
            // a new one at the end of the signature.
            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            // The nesting builds the path from the inside out. QualifyingProperties,
            // UnsignedProperties and UnsignedSignatureProperties are reused when present, while
            // SignatureTimeStamp and its EncapsulatedTimeStamp are always newly appended, so the
            // new token follows any earlier ones in document order.
            AppendElement(
                AppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(
                            SelectOrAppendElement(objectNode,
                                "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                            "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "SignatureTimeStamp", "http://uri.etsi.org/01903/v1.3.2#"),
                "EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(tsResult.Data);
        }

        /// <summary>
        /// Adds references and then values for every certificate, CRL and OCSP response the
        /// collector finds for the signer certificate. The signer certificate is removed from the
        /// list first, so these calls write neither its reference nor its value.
        /// </summary>
        public void XadesTToXadesXL(XmlArchiveManager xmlImza)
        {
            // matchers starts empty and is filled by FillValues. The static helpers on
            // XmlCertificateRevocationDataMatcher then flatten it into separate certificate, CRL
            // and OCSP lists.
            List<XmlCertificateRevocationDataMatcher> matchers = new List<XmlCertificateRevocationDataMatcher>();

            XmlArchiveCollector xmlAC = new XmlArchiveCollector(Config);
            // Data is gathered relative to the signature's SigningTime here, whereas
            // AddArchiveReferencesForTimeStamp gathers as of the current time.
            xmlAC.FillValues(xmlImza.SigCertInfo, xmlImza.SigningTime, matchers, true, true);

            List<CertificateInfo> allRelevantCerts = XmlCertificateRevocationDataMatcher.GetAllCertificates(matchers);
            // List.Remove drops only the first entry equal to the signer's CertificateInfo and
            // leaves the list unchanged when there is none.
            allRelevantCerts.Remove(xmlImza.SigCertInfo);

            // References are written before values. Each container is appended at the end of
            // UnsignedSignatureProperties when first created, so on a fresh signature
            // CompleteCertificateRefs and CompleteRevocationRefs come before CertificateValues and
            // RevocationValues.
            SertifikaReferanslariniEkle(xmlImza, allRelevantCerts);
            IptalReferanslariniEkle(xmlImza, XmlCertificateRevocationDataMatcher.GetAllCrls(matchers), XmlCertificateRevocationDataMatcher.GetAllOcspResponses(matchers));

            SertifikaDegerleriniEkle(xmlImza, allRelevantCerts);
            IptalDegerleriniEkle(xmlImza, XmlCertificateRevocationDataMatcher.GetAllCrls(matchers), XmlCertificateRevocationDataMatcher.GetAllOcspResponses(matchers));
        }

        /// <summary>
        /// Inserts a TimeStampValidationData after each SigAndRefsTimeStamp that sits directly
        /// under UnsignedSignatureProperties. With none present it returns without changes.
        /// </summary>
        void AddArchiveReferencesForSigAndRefsTimeStamps(XmlArchiveManager xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp";
            XmlNodeList tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes == null || tsNodes.Count < 1)
                return;
            foreach (XmlNode tsNode in tsNodes)
            {
                AddArchiveReferencesForTimeStamp(tsNode, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Works like the SigAndRefs variant, but for RefsOnlyTimeStamp. ReferansZamanDamgasiEkle
        /// calls it after storing a token, and it handles every RefsOnlyTimeStamp present, not only
        /// the newest one.
        /// </summary>
        void AddArchiveReferencesForRefsOnlyTimeStamps(XmlArchiveManager xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp";
            XmlNodeList tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes == null || tsNodes.Count < 1)
                return;
            foreach (XmlNode tsNode in tsNodes)
            {
                AddArchiveReferencesForTimeStamp(tsNode, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Picks one earlier timestamp to receive validation data ahead of a new archive timestamp,
        /// in this priority: the last ArchiveTimeStamp, then the first SigAndRefsTimeStamp, then
        /// the first RefsOnlyTimeStamp, then the first SignatureTimeStamp. Example: a signature
        /// with two SignatureTimeStamp elements and one RefsOnlyTimeStamp gets data only after the
        /// RefsOnlyTimeStamp.
        /// </summary>
        void AddArchiveReferencesForTheLastTimeStamp(XmlArchiveManager xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp";
            XmlNodeList tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes != null && tsNodes.Count > 0)
            {
                // Item(Count - 1) is the ArchiveTimeStamp that is last in document order.
                // AddArchiveTimeStamp appends each new one at the end, so this is the most
                // recently added.
                AddArchiveReferencesForTimeStamp(tsNodes.Item(tsNodes.Count - 1), xmlImza, nsMgr);
                return;
            }

            xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp";
            tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes != null && tsNodes.Count > 0)
            {
                AddArchiveReferencesForTimeStamp(tsNodes.Item(0), xmlImza, nsMgr);
                return;
            }

            xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp";
            tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes != null && tsNodes.Count > 0)
            {
                AddArchiveReferencesForTimeStamp(tsNodes.Item(0), xmlImza, nsMgr);
                return;
            }

            xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp";
            tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes != null && tsNodes.Count > 0)
            {
                AddArchiveReferencesForTimeStamp(tsNodes.Item(0), xmlImza, nsMgr);
                return;
            }

            // Reaching this line means none of the four timestamp kinds exists, so
            // AddArchiveTimeStamp stops here before any token is requested.
            throw new Exception("No Previous TimeStamp Found!");
        }

        /// <summary>
        /// Chooses the ArchiveTimeStamp whose token carries the latest time and adds validation
        /// data after it. Unlike the method above, it ranks by the time inside the token rather
        /// than by position. With no ArchiveTimeStamp it returns quietly.
        /// </summary>
        void AddArchiveReferencesForTheLastArchiveTimeStamp(XmlArchiveManager xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp";
            XmlNodeList tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (tsNodes == null || tsNodes.Count < 1)
                return;

            XmlNode lastArchiveTSNode = null;
            // DateTime.MinValue lets the first decoded time win the first comparison. The test is
            // strict less-than, so among equal times the node earliest in document order is kept.
            DateTime lastArchiveTSTime = DateTime.MinValue;

            if (tsNodes.Count == 1)
            {
                lastArchiveTSNode = tsNodes[0];
            }
            else
            {
                // With a single node no token is decoded. With several, each first
                // EncapsulatedTimeStamp is base64-decoded and parsed to read its time. If any
                // candidate lacks EncapsulatedTimeStamp, the method returns without adding
                // anything.
                foreach (XmlNode aTSNode in tsNodes)
                {
                    XmlNodeList et = aTSNode.SelectNodes("./xades:EncapsulatedTimeStamp", nsMgr);
                    if (et == null || et.Count < 1)
                        return;

                    XmlElement tsNode = (XmlElement)et[0];
                    TimeStampValues tsVal = TimeStampValues.Create(Convert.FromBase64String(tsNode.InnerText), null);

                    if (lastArchiveTSTime.CompareTo(tsVal.Time) < 0)
                    {
                        lastArchiveTSTime = tsVal.Time;
                        lastArchiveTSNode = aTSNode;
                    }
                }
            }

            AddArchiveReferencesForTimeStamp(lastArchiveTSNode, xmlImza, nsMgr);
        }

        /// <summary>
        /// Inserts validation data after every SignatureTimeStamp. ImzaVeReferansZamanDamgasiEkle
        /// runs it first, and each run adds one more TimeStampValidationData per
        /// SignatureTimeStamp.
        /// </summary>
        void AddArchiveReferencesForSignatureTimeStamps(XmlArchiveManager xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp";
            XmlNodeList tsNodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);
            if (tsNodes == null || tsNodes.Count < 1)
                return;
            foreach (XmlNode tsNode in tsNodes)
            {
                AddArchiveReferencesForTimeStamp(tsNode, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Inserts an empty TimeStampValidationData right after tsNode. It then fills the element
        /// with the certificates, CRLs and OCSP responses found for the timestamp's signing
        /// certificate that are neither referenced in the signature nor stored in any earlier
        /// TimeStampValidationData.
        /// </summary>
        void AddArchiveReferencesForTimeStamp(XmlNode tsNode, XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            // The element exists from this point on. The early return below, for a timestamp
            // without EncapsulatedTimeStamp, leaves it in place and empty.
            XmlElement validationData = InsertElement((XmlElement)tsNode, "TimeStampValidationData", "http://uri.etsi.org/01903/v1.4.1#");
            // The URI attribute links the data to its timestamp by Id: a timestamp with Id "ts-1"
            // gives URI "#ts-1". Without an Id, no URI is written.
            if (tsNode.Attributes.Count > 0 && tsNode.Attributes["Id"] != null)
            {
                XmlAttribute attrRef = tsNode.OwnerDocument.CreateAttribute("URI");
                attrRef.Value = "#" + tsNode.Attributes["Id"].Value;
                validationData.Attributes.Append(attrRef);
            }


            XmlNodeList et = tsNode.SelectNodes("./xades:EncapsulatedTimeStamp", nsMgr);
            if (et == null || et.Count < 1)
                return;

            // Only the first EncapsulatedTimeStamp is used. A SigAndRefsTimeStamp holding several
            // tokens therefore gets data for its first token only.
            XmlElement tsNode_ = (XmlElement)et[0];
            TimeStampValues tsVal = TimeStampValues.Create(Convert.FromBase64String(tsNode_.InnerText), null);

            List<XmlCertificateRevocationDataMatcher> matchers = new List<XmlCertificateRevocationDataMatcher>();

            XmlArchiveCollector xmlAC = new XmlArchiveCollector(Config);
            // Validation material is gathered as of DateTime.Now, the local current time, not as
            // of the time inside the token.
            xmlAC.FillValues(tsVal.CertInfo, DateTime.Now, matchers, true, true);

            List<CertificateInfo> allRelevantCerts = XmlCertificateRevocationDataMatcher.GetAllCertificates(matchers);
            // The timestamp's own certificate is left out of the values written here.
            allRelevantCerts.Remove(tsVal.CertInfo);
            List<CertificateListLite> allRelevantCrls = XmlCertificateRevocationDataMatcher.GetAllCrls(matchers);
            List<OCSPResponse> allRelevantOcsps = XmlCertificateRevocationDataMatcher.GetAllOcspResponses(matchers);

            // CertificateValues and RevocationValues are appended before filtering. They remain
            // even when nothing is added to them later.
            XmlElement CV = AppendElement(validationData, "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");
            XmlElement RV = AppendElement(validationData, "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");

            // Existing material is checked from two sources: digest references under
            // CompleteCertificateRefs, and raw certificates already stored in any
            // TimeStampValidationData under UnsignedSignatureProperties. The second source
            // includes data written by earlier calls, but not the element just inserted, which is
            // still empty.
            XmlCertificateReferenceProxy[] certRefs = SertifikaReferanslariniGetir(xmlImza, nsMgr);
            byte[][] certBytes = GetCertificateBytesFromTSValidationData(xmlImza, nsMgr);

            // The loop runs from the end, so removing the current item does not shift items still
            // to be visited. A certificate matched by the digest test is also tried by the byte
            // test, whose Remove then finds nothing and leaves the list unchanged.
            for (int i = allRelevantCerts.Count - 1; i >= 0; i--)
            {
                CertificateInfo xCert = allRelevantCerts[i];
                byte[] certRawData = xCert.RawData;

                foreach (XmlCertificateReferenceProxy xp in certRefs)
                {
                    // getCertDigest hashes with the algorithm named in the reference and returns
                    // base64, so the test compares two base64 strings in the form DigestValue is
                    // written.
                    if (getCertDigest(xp.DigestMethod, certRawData).Equals(xp.DigestValue))
                    {
                        allRelevantCerts.Remove(xCert);
                        break;
                    }
                }

                // Byte arrays are compared through their hex text, so two arrays match only when
                // they have the same length and every byte agrees.
                string refRawDataHex = HexaDecimalStringeCevir(xCert.RawData);
                foreach (byte[] bOld in certBytes)
                {
                    if (HexaDecimalStringeCevir(bOld).Equals(refRawDataHex))
                    {
                        allRelevantCerts.Remove(xCert);
                        break;
                    }
                }
            }

            // Each remaining certificate is written from RawData as base64, without the Encoding
            // attribute that SertifikaDegerleriniEkle adds.
            foreach (CertificateInfo xCert in allRelevantCerts)
            {
                AppendElement(CV, "EncapsulatedX509Certificate", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(xCert.RawData);
            }

            // CRLs follow the certificate pattern. Each encoded CRL is matched against CRLRef
            // digests and against the CRL values already stored in TimeStampValidationData. The
            // existing references are only read when there is at least one CRL to compare.
            if (allRelevantCrls.Count > 0)
            {
                XmlCRLReferenceProxy[] crlRefs = CRLReferanslariniGetir(xmlImza, nsMgr);
                byte[][] crlBytes = GetCRLBytesFromTSValidationData(xmlImza, nsMgr);
                for (int i = allRelevantCrls.Count - 1; i >= 0; i--)
                {
                    CertificateListLite xCrl = allRelevantCrls[i];
                    // Encode is called once per CRL here, and the result is used for both the
                    // digest test and the byte test.
                    byte[] encodedCrl = xCrl.Encode();
                    foreach (XmlCRLReferenceProxy xp in crlRefs)
                    {
                        if (getCertDigest(xp.DigestAlgorithm, encodedCrl).Equals(xp.DigestValue))
                        {
                            allRelevantCrls.Remove(xCrl);
                            break;
                        }
                    }
                    string refRawDataHex = HexaDecimalStringeCevir(encodedCrl);
                    foreach (byte[] bOld in crlBytes)
                    {
                        if (HexaDecimalStringeCevir(bOld).Equals(refRawDataHex))
                        {
                            allRelevantCrls.Remove(xCrl);
                            break;
                        }
                    }
                }

                // CRLValues is created only when at least one CRL remains, unlike
                // CertificateValues and RevocationValues above.
                if (allRelevantCrls.Count > 0)
                {
                    XmlElement crlValues = AppendElement(RV, "CRLValues", "http://uri.etsi.org/01903/v1.3.2#");
                    foreach (CertificateListLite xCrl in allRelevantCrls)
                    {
                        AppendElement(crlValues, "EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(xCrl.Encode());
                    }
                }
            }

            // OCSP responses go through the same two tests, against OCSPRef digests and against
            // OCSP values already stored in TimeStampValidationData.
            if (allRelevantOcsps.Count > 0)
            {
                XmlOCSPReferenceProxy[] ocspRefs = OCSPReferanslariniGetir(xmlImza, nsMgr);
                byte[][] ocspBytes = GetOCSPBytesFromTSValidationData(xmlImza, nsMgr);
                for (int i = allRelevantOcsps.Count - 1; i >= 0; i--)
                {
                    OCSPResponse xOcsp = allRelevantOcsps[i];
                    byte[] encodedOcsp = xOcsp.Encode();
                    foreach (XmlOCSPReferenceProxy xp in ocspRefs)
                    {
                        if (getCertDigest(xp.DigestAlgorithm, encodedOcsp).Equals(xp.DigestValue))
                        {
                            allRelevantOcsps.Remove(xOcsp);
                            break;
                        }
                    }
                    string refRawDataHex = HexaDecimalStringeCevir(encodedOcsp);
                    foreach (byte[] bOld in ocspBytes)
                    {
                        if (HexaDecimalStringeCevir(bOld).Equals(refRawDataHex))
                        {
                            allRelevantOcsps.Remove(xOcsp);
                            break;
                        }
                    }
                }

                // OCSPValues is created only when at least one response remains after filtering.
                if (allRelevantOcsps.Count > 0)
                {
                    XmlElement ocspValues = AppendElement(RV, "OCSPValues", "http://uri.etsi.org/01903/v1.3.2#");
                    foreach (OCSPResponse xOcsp in allRelevantOcsps)
                    {
                        AppendElement(ocspValues, "EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(xOcsp.Encode());
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the decoded OCSP responses from every TimeStampValidationData directly under
        /// UnsignedSignatureProperties, in document order. The array is empty when there are none.
        /// </summary>
        byte[][] GetOCSPBytesFromTSValidationData(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> list = new List<byte[]>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                // Convert.FromBase64String skips whitespace between characters, so values wrapped
                // over several lines decode as well.
                string base64 = ((XmlElement)node).InnerText;
                list.Add(Convert.FromBase64String(base64));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Same as the OCSP reader, for EncapsulatedCRLValue under RevocationValues/CRLValues in
        /// every TimeStampValidationData.
        /// </summary>
        byte[][] GetCRLBytesFromTSValidationData(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> list = new List<byte[]>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:RevocationValues/xades:CRLValues/xades:EncapsulatedCRLValue";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                string base64 = ((XmlElement)node).InnerText;
                list.Add(Convert.FromBase64String(base64));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Same as the OCSP reader, for EncapsulatedX509Certificate under CertificateValues in
        /// every TimeStampValidationData.
        /// </summary>
        byte[][] GetCertificateBytesFromTSValidationData(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> list = new List<byte[]>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:CertificateValues/xades:EncapsulatedX509Certificate";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                string base64 = ((XmlElement)node).InnerText;
                list.Add(Convert.FromBase64String(base64));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Holds the text of one Cert entry from CompleteCertificateRefs as read from XML. The
        /// matching in AddArchiveReferencesForTimeStamp compares DigestMethod and DigestValue.
        /// </summary>
        private class XmlCertificateReferenceProxy
        {
            public string DigestMethod { get; set; }
            public string DigestValue { get; set; }
            public string X509IssuerName { get; set; }
            public string X509SerialNumber { get; set; }
        }

        /// <summary>
        /// Holds one CRLRef: the digest algorithm URI and base64 digest, plus the issuer, issue
        /// time and number from CRLIdentifier.
        /// </summary>
        private class XmlCRLReferenceProxy
        {
            public string DigestAlgorithm { get; set; }
            public string DigestValue { get; set; }
            public string Issuer { get; set; }
            public DateTime IssueTime { get; set; }
            public string Number { get; set; }
        }

        /// <summary>
        /// Holds one OCSPRef. Only one of ByName and ByKey is set, depending on which ResponderID
        /// child exists, and ByName takes precedence.
        /// </summary>
        private class XmlOCSPReferenceProxy
        {
            public string DigestAlgorithm { get; set; }
            public string DigestValue { get; set; }
            public string ByName { get; set; }
            public string ByKey { get; set; }
            public DateTime ProducedAt { get; set; }
        }

        /// <summary>
        /// Reads every Cert under CompleteCertificateRefs/CertRefs through
        /// SertifikaReferansiniGetir, keeping document order. With no such entries it returns an
        /// empty array.
        /// </summary>
        XmlCertificateReferenceProxy[] SertifikaReferanslariniGetir(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlCertificateReferenceProxy> list = new List<XmlCertificateReferenceProxy>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/xades:CertRefs/xades:Cert";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                XmlCertificateReferenceProxy proxy = SertifikaReferansiniGetir(node, nsMgr);
                list.Add(proxy);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Reads each OCSPRef under CompleteRevocationRefs/OCSPRefs. The method returns null
        /// instead of an array if any entry lacks DigestAlgAndValue, DigestMethod, DigestValue,
        /// OCSPIdentifier, ResponderID, a ByName or ByKey child, or ProducedAt.
        /// </summary>
        XmlOCSPReferenceProxy[] OCSPReferanslariniGetir(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlOCSPReferenceProxy> list = new List<XmlOCSPReferenceProxy>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:OCSPRefs/xades:OCSPRef";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                XmlOCSPReferenceProxy proxy = new XmlOCSPReferenceProxy();

                XmlNodeList nlDigestAlgAndValue = node.SelectNodes("./xades:DigestAlgAndValue", nsMgr);

                if (nlDigestAlgAndValue == null || nlDigestAlgAndValue.Count < 1)
                    return null;

                XmlNode digestAlgAndValueNode = nlDigestAlgAndValue[0];

                XmlNodeList nlDigestMethod = digestAlgAndValueNode.SelectNodes("./ds:DigestMethod", nsMgr);

                if (nlDigestMethod == null || nlDigestMethod.Count < 1)
                    return null;

                // The algorithm URI is kept verbatim; getCertDigest later resolves it to a hash
                // implementation.
                string digestMethod = ((XmlElement)nlDigestMethod[0]).Attributes["Algorithm"].Value;
                proxy.DigestAlgorithm = digestMethod;

                XmlNodeList nlDigestValue = digestAlgAndValueNode.SelectNodes("./ds:DigestValue", nsMgr);

                if (nlDigestValue == null || nlDigestValue.Count < 1)
                    return null;

                string digestValue = ((XmlElement)nlDigestValue[0]).InnerText;
                proxy.DigestValue = digestValue;

                XmlNodeList nlOcspIdentifier = node.SelectNodes("./xades:OCSPIdentifier", nsMgr);

                if (nlOcspIdentifier == null || nlOcspIdentifier.Count < 1)
                    return null;

                XmlNode ocspIdentifierNode = nlOcspIdentifier[0];

                XmlNodeList nlResponderId = ocspIdentifierNode.SelectNodes("./xades:ResponderID", nsMgr);

                if (nlResponderId == null || nlResponderId.Count < 1)
                    return null;

                XmlNode responderIdNode = nlResponderId[0];

                // ByName is checked first, so when both children are present ByKey is ignored.
                if (responderIdNode.SelectNodes("./xades:ByName", nsMgr) != null && responderIdNode.SelectNodes("./xades:ByName", nsMgr).Count > 0)
                {
                    string resolvedByName = ((XmlElement)responderIdNode.SelectNodes("./xades:ByName", nsMgr)[0]).InnerText;
                    proxy.ByName = resolvedByName;
                }
                else if (responderIdNode.SelectNodes("./xades:ByKey", nsMgr) != null && responderIdNode.SelectNodes("./xades:ByKey", nsMgr).Count > 0)
                {
                    string resolvedByKey = ((XmlElement)responderIdNode.SelectNodes("./xades:ByKey", nsMgr)[0]).InnerText;
                    proxy.ByKey = resolvedByKey;
                }
                else
                {
                    return null;
                }

                XmlNodeList nlProdAt = ocspIdentifierNode.SelectNodes("./xades:ProducedAt", nsMgr);

                if (nlProdAt == null || nlProdAt.Count < 1)
                    return null;
                
                // ProducedAt is read as an XML Schema dateTime, with or without fractional
                // seconds and with either a UTC offset or a "Z" suffix.
                DateTime ocspTime = XmlConvert.ToDateTime(((XmlElement)nlProdAt[0]).InnerText, XmlDateTimeSerializationMode.Local);
                proxy.ProducedAt = ocspTime;
                
                list.Add(proxy);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Reads each CRLRef under CompleteRevocationRefs/CRLRefs. As in the OCSP reader, one
        /// incomplete entry makes the method return null rather than a partial array.
        /// </summary>
        XmlCRLReferenceProxy[] CRLReferanslariniGetir(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlCRLReferenceProxy> list = new List<XmlCRLReferenceProxy>();

            string xpath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:CRLRefs/xades:CRLRef";
            XmlNodeList nodes = xmlImza.SignatureElement.SelectNodes(xpath, nsMgr);

            if (nodes == null || nodes.Count < 1)
                return list.ToArray();

            foreach (XmlNode node in nodes)
            {
                XmlCRLReferenceProxy proxy = new XmlCRLReferenceProxy();

                XmlNodeList nlDigestAlgAndValue = node.SelectNodes("./xades:DigestAlgAndValue", nsMgr);

                if (nlDigestAlgAndValue == null || nlDigestAlgAndValue.Count < 1)
                    return null;

                XmlNode digestAlgAndValueNode = nlDigestAlgAndValue[0];

                XmlNodeList nlDigestMethod = digestAlgAndValueNode.SelectNodes("./ds:DigestMethod", nsMgr);

                if (nlDigestMethod == null || nlDigestMethod.Count < 1)
                    return null;

                string digestMethod = ((XmlElement)nlDigestMethod[0]).Attributes["Algorithm"].Value;
                proxy.DigestAlgorithm = digestMethod;

                XmlNodeList nlDigestValue = digestAlgAndValueNode.SelectNodes("./ds:DigestValue", nsMgr);

                if (nlDigestValue == null || nlDigestValue.Count < 1)
                    return null;

                string digestValue = ((XmlElement)nlDigestValue[0]).InnerText;
                proxy.DigestValue = digestValue;


                // CRLIdentifier must hold Issuer, IssueTime and Number, and the method returns
                // null as soon as one of them is missing.
                XmlNodeList nlCrlIdentifier = node.SelectNodes("./xades:CRLIdentifier", nsMgr);

                if (nlCrlIdentifier == null || nlCrlIdentifier.Count < 1)
                    return null;

                XmlNode issuer_IssueTime_NumberNode = nlCrlIdentifier[0];

                XmlNodeList nlIssuer = issuer_IssueTime_NumberNode.SelectNodes("./xades:Issuer", nsMgr);

                if (nlIssuer == null || nlIssuer.Count < 1)
                    return null;

                string issuer = ((XmlElement)nlIssuer[0]).InnerText;
                proxy.Issuer = issuer;

                XmlNodeList nlIssueTime = issuer_IssueTime_NumberNode.SelectNodes("./xades:IssueTime", nsMgr);

                if (nlIssueTime == null || nlIssueTime.Count < 1)
                    return null;

                // IssueTime is read as an XML Schema dateTime, as ProducedAt is.
                DateTime issueTime = XmlConvert.ToDateTime(((XmlElement)nlIssueTime[0]).InnerText, XmlDateTimeSerializationMode.Local);
                proxy.IssueTime = issueTime;

                XmlNodeList nlNo = issuer_IssueTime_NumberNode.SelectNodes("./xades:Number", nsMgr);

                if (nlNo == null || nlNo.Count < 1)
                    return null;

                string number = ((XmlElement)nlNo[0]).InnerText;
                proxy.Number = number;

                list.Add(proxy);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds one certificate reference from a Cert node. CertDigest supplies DigestMethod and
        /// DigestValue, and IssuerSerial supplies the issuer name and serial number text. A missing
        /// child at any level yields null.
        /// </summary>
        XmlCertificateReferenceProxy SertifikaReferansiniGetir(XmlNode certRefNode, XmlNamespaceManager nsMgr)
        {
            XmlCertificateReferenceProxy proxy = new XmlCertificateReferenceProxy();

            // Only the first CertDigest and the first IssuerSerial child are read; any further
            // ones are ignored.
            XmlNodeList nlCertDigest = certRefNode.SelectNodes("./xades:CertDigest", nsMgr);
            if (nlCertDigest == null || nlCertDigest.Count < 1)
                return null;
            XmlNode certDigestNode = nlCertDigest[0];

            XmlNodeList nlDigestMethod = certDigestNode.SelectNodes("./ds:DigestMethod", nsMgr);
            if (nlDigestMethod == null || nlDigestMethod.Count < 1)
                return null;
            string digestMethod = ((XmlElement)nlDigestMethod[0]).Attributes["Algorithm"].Value;
            proxy.DigestMethod = digestMethod;

            XmlNodeList nlDigestValue = certDigestNode.SelectNodes("./ds:DigestValue", nsMgr);
            if (nlDigestValue == null || nlDigestValue.Count < 1)
                return null;
            string digestValue = ((XmlElement)nlDigestValue[0]).InnerText;
            proxy.DigestValue = digestValue;

            XmlNodeList nlIssuerSerial = certRefNode.SelectNodes("./xades:IssuerSerial", nsMgr);
            if (nlIssuerSerial == null || nlIssuerSerial.Count < 1)
                return null;
            XmlNode issuerSerialNode = nlIssuerSerial[0];

            XmlNodeList nlX509IssuerName = issuerSerialNode.SelectNodes("./ds:X509IssuerName", nsMgr);
            if (nlX509IssuerName == null || nlX509IssuerName.Count < 1)
                return null;
            string x509IssuerName = ((XmlElement)nlX509IssuerName[0]).InnerText;
            proxy.X509IssuerName = x509IssuerName;

            XmlNodeList nlX509SerialNumber = issuerSerialNode.SelectNodes("./ds:X509SerialNumber", nsMgr);
            if (nlX509SerialNumber == null || nlX509SerialNumber.Count < 1)
                return null;
            string x509SerialNumber = ((XmlElement)nlX509SerialNumber[0]).InnerText;
            proxy.X509SerialNumber = x509SerialNumber;


            return proxy;
        }

        /// <summary>
        /// Writes one EncapsulatedX509Certificate per certificate into the single CertificateValues
        /// element, creating the path when needed. Calling it again with the same list appends the
        /// certificates a second time.
        /// </summary>
        void SertifikaDegerleriniEkle(XmlArchiveManager xmlImza, List<CertificateInfo> certificateValues)
        {
            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            XmlElement certificateValuesNode = SelectOrAppendElement(
                SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(objectNode,
                            "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (CertificateInfo ci in certificateValues)
            {
                XmlElement encodedX509CertValue = AppendElement(certificateValuesNode, "EncapsulatedX509Certificate", "http://uri.etsi.org/01903/v1.3.2#");
                // Each value carries an Encoding attribute with the DER URI. The content is the
                // base64 of ToAsnCertificate().Encode().
                XmlAttribute encodingAttribute = encodedX509CertValue.OwnerDocument.CreateAttribute("Encoding");
                encodingAttribute.Value = "http://uri.etsi.org/01903/v1.2.2#DER";
                encodedX509CertValue.Attributes.Append(encodingAttribute);

                encodedX509CertValue.InnerText = Convert.ToBase64String(ci.ToAsnCertificate().Encode());
            }
        }


        /// <summary>
        /// Writes CRLs and OCSP responses under one RevocationValues element. CRLValues and
        /// OCSPValues are selected or created even when their lists are empty, so both are present
        /// after the call.
        /// </summary>
        void IptalDegerleriniEkle(XmlArchiveManager xmlImza, List<CertificateListLite> crlValues, List<OCSPResponse> ocspValues)
        {
            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            XmlElement revocationValuesNode = SelectOrAppendElement(
                SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(objectNode,
                            "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");

            // CRLValues is created before OCSPValues, so in a new RevocationValues they appear in
            // that order.
            XmlElement crlValuesNode = SelectOrAppendElement(revocationValuesNode, "CRLValues", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (CertificateListLite xcrl in crlValues)
            {
                XmlElement encodedX509CrlValue = AppendElement(crlValuesNode, "EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#");
                XmlAttribute encodingAttribute = encodedX509CrlValue.OwnerDocument.CreateAttribute("Encoding");
                encodingAttribute.Value = "http://uri.etsi.org/01903/v1.2.2#DER";
                encodedX509CrlValue.Attributes.Append(encodingAttribute);

                encodedX509CrlValue.InnerText = Convert.ToBase64String(xcrl.Encode());
            }

            XmlElement ocspValuesNode = SelectOrAppendElement(revocationValuesNode, "OCSPValues", "http://uri.etsi.org/01903/v1.3.2#");
            foreach (OCSPResponse ocspResponse in ocspValues)
            {
                XmlElement encodedX509OcspValue = AppendElement(ocspValuesNode, "EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#");
                
                XmlAttribute encodingAttribute=encodedX509OcspValue.OwnerDocument.CreateAttribute("Encoding");
                encodingAttribute.Value="http://uri.etsi.org/01903/v1.2.2#DER";
                
                encodedX509OcspValue.Attributes.Append(encodingAttribute);
                encodedX509OcspValue.InnerText=Convert.ToBase64String(ocspResponse.Encode());
            }
        }

        /// <summary>
        /// Adds a SigAndRefs timestamp over SignatureValue, every SignatureTimeStamp,
        /// CompleteCertificateRefs and CompleteRevocationRefs, canonicalized together as one node
        /// set.
        /// </summary>
        public void ImzaVeReferansZamanDamgasiEkle(XmlArchiveManager xmlImza, ITsHandler tsHandler)
        {            
            // Validation data for the signature timestamps is inserted first.
            // TimeStampValidationData is not part of the XPath below, so that data is stored but
            // not covered by this token.
            AddArchiveReferencesForSignatureTimeStamps(xmlImza);
            XmlDsigC14NTransform token = new XmlDsigC14NTransform();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);

            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            XmlNode documentNode = null;
            // Unlike in AddSignatureTimeStamp, the signature is copied out only when
            // MinimizeLargeXMLFiles is set and the signature is not the root. Otherwise the live
            // element is queried.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
            {
                documentNode = (XmlNode)xmlImza.SignatureElement;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.RemoveAll();
                documentNode = doc.ImportNode((XmlNode)xmlImza.SignatureElement, true);
                foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != (documentNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + documentNode.Prefix))
                    {
                        XmlAttribute attributeClone = doc.CreateAttribute(attribute.Name);
                        attributeClone.Value = attribute.Value;
                        documentNode.Attributes.Append(attributeClone);
                    }
                }
                doc.AppendChild(documentNode);
            }

            // One union node set is canonicalized, so the output follows document order whatever
            // the order of the alternatives in the expression. Parts that are absent contribute
            // nothing.
            XmlNodeList certRefNodes = documentNode.SelectNodes(
                "./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*" +
                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*" +
                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*" +
                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*",
                nsMgr);

            // LoadInput with an XmlNodeList canonicalizes exactly the selected nodes.
            token.LoadInput(certRefNodes);

            byte[] esasUzerindendamgasidegeri = ((MemoryStream)token.GetOutput(typeof(Stream))).ToArray();
            TimeStampResult tsresult = new TimeStamper(tsHandler, tsHandler.Digestor).GetTimeStampValue(esasUzerindendamgasidegeri);

            // Any result other than OK throws. The validation data inserted at the start of the
            // method remains in the document.
            if (tsresult.Result.Code != ResultCode.OK)
            {
                throw new Exception("Failed To Add SigAndRefs TS");
            }

            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            // SigAndRefsTimeStamp is selected or created, so a second call puts another
            // EncapsulatedTimeStamp into the same element instead of creating a new one.
            XmlElement sigAndRefsTimeStampNode = SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(
                            SelectOrAppendElement(
                                objectNode,
                                "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                            "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "SigAndRefsTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

            // The token element is created in the signature's owner document, not in the copy used
            // for hashing, so it lands in the live tree.
            XmlNode xmlnode = xmlImza.SignatureElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            xmlnode.InnerText = Convert.ToBase64String(tsresult.Data);
            sigAndRefsTimeStampNode.AppendChild(xmlnode);
        }

        /// <summary>
        /// Adds a RefsOnlyTimeStamp over CompleteCertificateRefs and CompleteRevocationRefs. It
        /// throws before any token is requested if either one is absent.
        /// </summary>
        public void ReferansZamanDamgasiEkle(XmlArchiveManager xmlImza, ITsHandler tsHandler)
        {
            XmlDsigC14NTransform token = new XmlDsigC14NTransform();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);

            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");


            // Nodes and their attributes are selected, so attributes inside the references are
            // in the hashed set.
            XmlNodeList certRefNodes = xmlImza.SignatureElement.SelectNodes(
                "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*", nsMgr);

            if (certRefNodes.Count == 0)
                throw new Exception("CompleteCertificateRefs elemanı bulunamadı.");

            // The same transform object is loaded twice. Each LoadInput replaces the previous
            // input, and each output is copied into its own array before the next load.
            token.LoadInput(certRefNodes);
            byte[] certRefBytes = ((MemoryStream)token.GetOutput(typeof(Stream))).ToArray();

            XmlNodeList revocRefNodes = xmlImza.SignatureElement.SelectNodes(
                    "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*", nsMgr);

            if (revocRefNodes.Count == 0)
                throw new Exception("CompleteRevocationRefs elemanı bulunamadı.");

            // Each reference set is canonicalized on its own and the results are concatenated,
            // certificate references first.
            token.LoadInput(revocRefNodes);
            byte[] revocRefBytes = ((MemoryStream)token.GetOutput(typeof(Stream))).ToArray();

            // Example: 300 bytes of certificate references and 500 bytes of revocation references
            // make an 800-byte buffer, with the revocation bytes starting at offset 300.
            byte[] esasUzerindendamgasidegeri = new byte[certRefBytes.Length + revocRefBytes.Length];
            Buffer.BlockCopy(certRefBytes, 0, esasUzerindendamgasidegeri, 0, certRefBytes.Length);
            Buffer.BlockCopy(revocRefBytes, 0, esasUzerindendamgasidegeri, certRefBytes.Length, revocRefBytes.Length);
            TimeStampResult tsresult = new TimeStamper(tsHandler, tsHandler.Digestor).GetTimeStampValue(esasUzerindendamgasidegeri);

            if (tsresult.Result.Code != ResultCode.OK)
            {
                throw new Exception("Failed To Add Referans TS");
            }


            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // As with SigAndRefsTimeStamp, an existing RefsOnlyTimeStamp is reused, and the new
            // token is appended inside it.
            XmlElement refsOnlyTimeStampNode = SelectOrAppendElement(
                SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(objectNode,
                            "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "RefsOnlyTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

            XmlNode xmlnode = xmlImza.SignatureElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            xmlnode.InnerText = Convert.ToBase64String(tsresult.Data);
            refsOnlyTimeStampNode.AppendChild(xmlnode);

            // Validation data for the RefsOnly timestamp is added after the token is stored, so it
            // is not part of the hashed input.
            AddArchiveReferencesForRefsOnlyTimeStamps(xmlImza);
        }

        /// <summary>
        /// Adds an ArchiveTimeStamp whose input is four canonicalized parts, written in a fixed
        /// order. First comes the data of each SignedInfo reference, then SignedInfo,
        /// SignatureValue and KeyInfo, then the unsigned signature properties, then the other
        /// ds:Object elements. Reordering the writes changes the hashed bytes.
        /// </summary>
        public void AddArchiveTimeStamp(XmlArchiveManager xmlImza, ITsHandler tsHandler)
        {
            // Validation data for the latest earlier timestamp is inserted first. The
            // unsigned-properties part includes TimeStampValidationData, so this data is covered
            // by the new token. With no earlier timestamp this call throws before anything is
            // hashed.
            AddArchiveReferencesForTheLastTimeStamp(xmlImza);

            // ms collects the four parts back to back, with no separators.
            MemoryStream ms = new MemoryStream();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.SignatureElement.OwnerDocument.NameTable);

            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");


            byte[] firstReferenceBytes = GetArchiveTimeStampReferenceBytes(xmlImza, nsMgr);
            byte[] secondReferenceBytes = GetArchiveTimeStampXMLDSIGBytes(xmlImza, nsMgr);
            byte[] thirdReferenceBytes = GetArchiveTimeStampUnsignedSignaturaPropertiesBytes(xmlImza, nsMgr);
            byte[] fourthReferenceBytes = GetArchiveTimeStampOtherObjectBytes(xmlImza, nsMgr);

            ms.Write(firstReferenceBytes, 0, firstReferenceBytes.Length);
            ms.Write(secondReferenceBytes, 0, secondReferenceBytes.Length);
            ms.Write(thirdReferenceBytes, 0, thirdReferenceBytes.Length);
            ms.Write(fourthReferenceBytes, 0, fourthReferenceBytes.Length);


            byte[] esasUzerindendamgasidegeri = ms.ToArray();
            TimeStampResult tsresult = new TimeStamper(tsHandler, tsHandler.Digestor).GetTimeStampValue(esasUzerindendamgasidegeri);

            // Any result other than OK throws. The TimeStampValidationData inserted at the start
            // stays in the document.
            if (tsresult.Result.Code != ResultCode.OK)
            {
                throw new Exception("Failed To Add Archive TS");
            }


            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // A new ArchiveTimeStamp element is appended on each call, so every token sits in
            // its own ArchiveTimeStamp.
            XmlElement archiveTimeStampNode = AppendElement(
                        SelectOrAppendElement(
                            SelectOrAppendElement(
                                SelectOrAppendElement(objectNode,
                                    "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                                "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                            "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "ArchiveTimeStamp", "http://uri.etsi.org/01903/v1.4.1#");

            // The token is created in the live document. ArchiveTimeStamp is in the xades141
            // namespace, while EncapsulatedTimeStamp is in the xades namespace.
            XmlNode nod = xmlImza.SignatureElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            nod.InnerText = Convert.ToBase64String(tsresult.Data);
            archiveTimeStampNode.AppendChild(nod);

        }

        /// <summary>
        /// Canonicalizes every ds:Object child of the signature that has no direct
        /// QualifyingProperties child, as one node set. It returns an empty array when there are
        /// none, so this part then adds nothing to the archive input.
        /// </summary>
        byte[] GetArchiveTimeStampOtherObjectBytes(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlNode documentNode = null;
            // The copy-out rule is the same as in ImzaVeReferansZamanDamgasiEkle: a detached copy
            // is used only with MinimizeLargeXMLFiles set and a signature that is not the root.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
            {
                documentNode = (XmlNode)xmlImza.SignatureElement;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.RemoveAll();
                documentNode = doc.ImportNode((XmlNode)xmlImza.SignatureElement, true);
                foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != (documentNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + documentNode.Prefix))
                    {
                        XmlAttribute attributeClone = doc.CreateAttribute(attribute.Name);
                        attributeClone.Value = attribute.Value;
                        documentNode.Attributes.Append(attributeClone);
                    }
                }
                doc.AppendChild(documentNode);
            }

            string xpath = "./ds:Object[not(xades:QualifyingProperties)]/descendant-or-self::node()|./ds:Object[not(xades:QualifyingProperties)]//@*";
            XmlNodeList nodes = documentNode.SelectNodes(xpath, nsMgr);

            if (nodes != null && nodes.Count > 0)
            {
                XmlDsigC14NTransform xforms = new XmlDsigC14NTransform();
                xforms.LoadInput(nodes);
                return ((MemoryStream)xforms.GetOutput(typeof(Stream))).ToArray();
            }
            return new byte[0];
        }

        /// <summary>
        /// Canonicalizes the listed unsigned signature properties of the signature as one node set,
        /// for the third part of the archive input.
        /// </summary>
        byte[] GetArchiveTimeStampUnsignedSignaturaPropertiesBytes(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlNode documentNode = null;
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
            {
                documentNode = (XmlNode)xmlImza.SignatureElement;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.RemoveAll();
                documentNode = doc.ImportNode((XmlNode)xmlImza.SignatureElement, true);
                foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != (documentNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + documentNode.Prefix))
                    {
                        XmlAttribute attributeClone = doc.CreateAttribute(attribute.Name);
                        attributeClone.Value = attribute.Value;
                        documentNode.Attributes.Append(attributeClone);
                    }
                }
                doc.AppendChild(documentNode);
            }

            // Each part starts with "|", which gives the string a leading separator that
            // Substring(1) removes. Example: "|A|B" becomes "A|B".
            string unsignedSignedPropertiesPath = "";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues//@*";
            // Earlier ArchiveTimeStamp elements are included in the new archive hash.
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData//@*";

            // Children of UnsignedSignatureProperties that are not listed are left out of the
            // archive input. C14N emits the union in document order, so the listing order has no
            // effect.
            XmlNodeList nodes = documentNode.SelectNodes(unsignedSignedPropertiesPath.Substring(1), nsMgr);
            
            XmlDsigC14NTransform xform_ = new XmlDsigC14NTransform();
            xform_.LoadInput(nodes);
            return ((MemoryStream)xform_.GetOutput(typeof(Stream))).ToArray();
        }

        /// <summary>
        /// Canonicalizes SignedInfo, SignatureValue and KeyInfo of the signature together, in
        /// document order. An absent KeyInfo contributes nothing.
        /// </summary>
        byte[] GetArchiveTimeStampXMLDSIGBytes(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlNode documentNode = null;
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
            {
                documentNode = (XmlNode)xmlImza.SignatureElement;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.RemoveAll();
                documentNode = doc.ImportNode((XmlNode)xmlImza.SignatureElement, true);
                foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != (documentNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + documentNode.Prefix))
                    {
                        XmlAttribute attributeClone = doc.CreateAttribute(attribute.Name);
                        attributeClone.Value = attribute.Value;
                        documentNode.Attributes.Append(attributeClone);
                    }
                }
                doc.AppendChild(documentNode);
            }

            string xpath= "./ds:SignedInfo/descendant-or-self::node()|./ds:SignedInfo//@*" +
                   "|./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*" +
                   "|./ds:KeyInfo/descendant-or-self::node()|./ds:KeyInfo//@*";
            XmlNodeList nodes = documentNode.SelectNodes(xpath, nsMgr);

            XmlDsigC14NTransform xform1 = new XmlDsigC14NTransform();
            xform1.LoadInput(nodes);

            return ((MemoryStream)xform1.GetOutput(typeof(Stream))).ToArray();
        }

        /// <summary>
        /// For each ds:Reference, copies the element it points to into its own document and applies
        /// the enveloped-signature removal when that transform is listed. It then canonicalizes the
        /// whole copy and appends the bytes, in SignedInfo order.
        /// </summary>
        byte[] GetArchiveTimeStampReferenceBytes(XmlArchiveManager xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlDsigC14NTransform refTransform = new XmlDsigC14NTransform();
            // Only References directly under this signature's SignedInfo are taken, in document
            // order.
            XmlNodeList references = xmlImza.SignatureElement.SelectNodes("./ds:SignedInfo/ds:Reference", nsMgr);


            MemoryStream firstReference = new MemoryStream();
            foreach (XmlNode node in references)
            {
                string xpath = "";
                XmlElement elNode = (XmlElement)node;
                // The URI is assumed to be a same-document fragment such as "#obj1". The leading
                // "#" is dropped to give obj1. An empty URI stands for the whole document.
                string uri = elNode.Attributes["URI"].Value;
                string value = uri.Length > 0 ? uri.Substring(1) : "";
                string valueLiteral = ToXPathLiteral(value);
                xpath += "//*[@Id=" + valueLiteral + "]" + "|" + "//*[@id=" + valueLiteral + "]" + "|" + "//*[@ID=" + valueLiteral + "]";

                // SelectSingleNode takes the first match in document order. For an empty URI the
                // document element is used, and it contains the signature when the signature is
                // enveloped.
                XmlNode vb = value.Length > 0 ? xmlImza.SignatureElement.OwnerDocument.SelectSingleNode(xpath, nsMgr) : xmlImza.SignatureElement.OwnerDocument.DocumentElement;
                XmlDocument optimizedDocument = new XmlDocument();

                optimizedDocument.RemoveAll();
                // ImportNode with deep set to true copies the target, so removing the signature
                // below changes only the copy.
                XmlNode clonedVB = optimizedDocument.ImportNode(vb, true);

                // Root namespace declarations are copied unless MinimizeLargeXMLFiles is set and
                // the signature is itself the root. The rule that skips the copy's own prefix is
                // the same as in AddSignatureTimeStamp.
                if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || !xmlImza.SignatureElement.OwnerDocument.DocumentElement.Equals(xmlImza.SignatureElement))
                {
                    foreach (XmlAttribute attribute in xmlImza.SignatureElement.OwnerDocument.DocumentElement.Attributes)
                    {
                        if (attribute.Name.StartsWith("xmlns") && attribute.Name != (clonedVB.Prefix.Length == 0 ? "xmlns" : "xmlns:" + clonedVB.Prefix))
                        {
                            XmlAttribute attributeClone = optimizedDocument.CreateAttribute(attribute.Name);
                            attributeClone.Value = attribute.Value;
                            clonedVB.Attributes.Append(attributeClone);
                        }
                    }
                }
                // The copy becomes the document element of optimizedDocument, which is what the
                // signature lookup and LoadInput below work on.
                optimizedDocument.AppendChild(clonedVB);


                // Of the reference's transforms, only enveloped-signature alters the copy here.
                // The ds:Signature whose Id equals this signature's Id is removed before
                // canonicalization.
                if (elNode.SelectSingleNode("./ds:Transforms/ds:Transform[@Algorithm='http://www.w3.org/2000/09/xmldsig#enveloped-signature']", nsMgr) != null)
                {
                    // The Id goes through ToXPathLiteral, so an Id containing quote characters
                    // still forms a valid literal.
                    XmlNode sigNode = optimizedDocument.SelectSingleNode("//ds:Signature[@Id=" + ToXPathLiteral(xmlImza.SignatureElement.GetAttribute("Id")) + "]", nsMgr);
                    if (sigNode != null)
                        sigNode.ParentNode.RemoveChild(sigNode);
                }

                // LoadInput with a whole XmlDocument canonicalizes the entire copy, without
                // comments.
                refTransform.LoadInput(optimizedDocument);
                MemoryStream a = (MemoryStream)refTransform.GetOutput(typeof(Stream));

                // The outputs for each reference are concatenated with no separator, in the order
                // the references appear in SignedInfo.
                firstReference.Write(a.ToArray(), 0, (Int32)a.Length);
            }


            return firstReference.ToArray();
        }



        /// <summary>
        /// Returns the first direct child with the given local name and namespace URI, or appends a
        /// new unprefixed one at the end of parent. The private "ns" prefix serves only this
        /// lookup. The name is placed into the XPath as is, so it must be a plain local name.
        /// </summary>
        private static XmlElement SelectOrAppendElement(XmlElement parent, string name, string _namespace)
        {
            XmlNamespaceManager nsManager = new XmlNamespaceManager(parent.OwnerDocument.NameTable);
            nsManager.AddNamespace("ns", _namespace);
            XmlElement child = parent.SelectSingleNode("./ns:" + name, nsManager) as XmlElement;
            if (child == null)
            {
                child = parent.OwnerDocument.CreateElement(name, _namespace);
                parent.AppendChild(child);
            }
            return child;
        }

        /// <summary>
        /// Always appends a new child, even when one with the same name exists. Callers use it for
        /// entries that repeat.
        /// </summary>
        private static XmlElement AppendElement(XmlElement parent, string name, string _namespace)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name, _namespace);
            parent.AppendChild(child);
            return child;
        }

        /// <summary>
        /// Adds one Cert entry per certificate under CompleteCertificateRefs/CertRefs. Each entry
        /// holds a SHA-256 digest of RawData, the issuer name and the serial number in decimal.
        /// </summary>
        void SertifikaReferanslariniEkle(XmlArchiveManager xmlImza, List<CertificateInfo> certificateValues)
        {
            string digestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            XmlElement certRefsNode = SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(
                            SelectOrAppendElement(
                                SelectOrAppendElement(objectNode,
                                    "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                                "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                            "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "CompleteCertificateRefs", "http://uri.etsi.org/01903/v1.3.2#"),
                    "CertRefs", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (CertificateInfo ci in certificateValues)
            {

                // The structure matches what SertifikaReferansiniGetir reads back: CertDigest
                // holding ds:DigestMethod and ds:DigestValue, and IssuerSerial holding
                // ds:X509IssuerName and ds:X509SerialNumber.
                XmlElement x509CertRefNode = AppendElement(certRefsNode, "Cert", "http://uri.etsi.org/01903/v1.3.2#");

                XmlElement x509CertDigestNode = AppendElement(x509CertRefNode, "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");

                XmlElement x509DigestMethodNode = AppendElement(x509CertDigestNode, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");

                // The Algorithm attribute is created without a namespace, matching the plain-name
                // lookup in the reference readers.
                XmlAttribute sigMethodAttribute = x509DigestMethodNode.OwnerDocument.CreateAttribute("Algorithm");
                sigMethodAttribute.Value = digestMethod;

                x509DigestMethodNode.Attributes.Append(sigMethodAttribute);

                // The digest covers RawData, the same bytes AddArchiveReferencesForTimeStamp
                // hashes when matching, so references written here are recognized there.
                AppendElement(x509CertDigestNode, "DigestValue", "http://www.w3.org/2000/09/xmldsig#").InnerText = getCertDigest(digestMethod, ci.RawData);

                XmlElement x509IssuerSerialNode = AppendElement(x509CertRefNode, "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");

                AppendElement(x509IssuerSerialNode, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#").InnerText = ci.IssuerX500Name;

                // SerialNumber is hex text that may contain spaces. The spaces are removed, the
                // value is parsed in base 16 and written in base 10. Example: "01 0f" becomes
                // "010f", which is 271.
                AppendElement(x509IssuerSerialNode, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#").InnerText = new Org.BouncyCastle.Math.BigInteger(ci.SerialNumber.Replace(" ", ""), 16).ToString(10);

            }
        }

        /// <summary>
        /// Returns the base64 digest of the bytes, computed with the algorithm named by the URI, in
        /// the same form as DigestValue text.
        /// </summary>
        string getCertDigest(string digestMethod, byte[] certRawData)
        {
            byte[] hashVal = createDigestor(digestMethod).ComputeHash(certRawData);
            return Convert.ToBase64String(hashVal);
        }

        /// <summary>
        /// CryptoConfig.CreateFromName resolves the name to an algorithm instance. The result is
        /// cast to HashAlgorithm, so a name that maps to some other type throws
        /// InvalidCastException.
        /// </summary>
        System.Security.Cryptography.HashAlgorithm createDigestor(string digestMethod)
        {
            return (System.Security.Cryptography.HashAlgorithm)System.Security.Cryptography.CryptoConfig.CreateFromName(digestMethod);
        }

        /// <summary>
        /// Builds a comma-separated name by walking the RDNs from last to first. Each attribute is
        /// written as its short name, an equals sign and its string value. Example: RDNs [A, B]
        /// give B's attributes followed by A's, and the trailing comma is trimmed at the end.
        /// </summary>
        static string toX500Name(Name name)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            RdnParser rdnP = null;
            string oid = null, val = null;
            for (int i = name.Count - 1; i >= 0; i--)
            {
                rdnP = new RdnParser(name[i]);
                for (int j = 0; j < name[i].Count; j++)
                {
                    oid = name[i][j].AttributeType.Value;
                    val = rdnP.GetString(oid);
                    sb.AppendFormat("{0}={1},", RdnParser.GetShortDNString(oid), val);
                }
            }
            return sb.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Returns the first direct ds:Object child of the signature that directly contains
        /// QualifyingProperties, or null. Deeper descendants are not searched.
        /// </summary>
        private XmlElement findObjectNode(XmlElement signatureNode)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(signatureNode.OwnerDocument.NameTable);

            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

            string xpath =
                "./ds:Object[xades:QualifyingProperties]";

            return (XmlElement)signatureNode.SelectSingleNode(xpath, nsMgr);
        }

        /// <summary>
        /// Creates the element and places it immediately after neighbor under the same parent, so
        /// neighbor must already have a parent.
        /// </summary>
        private static XmlElement InsertElement(XmlElement neighbor, string name, string _namespace)
        {
            XmlElement child = neighbor.OwnerDocument.CreateElement(name, _namespace);
            neighbor.ParentNode.InsertAfter(child, neighbor);
            return child;
        }

        /// <summary>
        /// Quotes a string as an XPath 1.0 literal, which has no escape sequences. Example: abc
        /// gives 'abc', a'b gives "a'b", and a'b"c, which holds both quotes, gives
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Renders bytes as lowercase hex pairs separated by spaces, used here to compare byte
        /// arrays as strings. Example: {0x0A, 0xFF} gives "0A-FF" from BitConverter, then "0a-ff",
        /// then "0a ff".
        /// </summary>
        private static string HexaDecimalStringeCevir(byte[] data)
        {
            return BitConverter.ToString(data).ToLower().Replace("-", " ");
        }
    }
}
