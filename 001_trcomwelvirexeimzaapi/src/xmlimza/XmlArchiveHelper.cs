/*
 * Adds long-term validation data to the XAdES signature held in an XmlImza: certificate and
 * revocation references and values, time stamps over the signature and its references or over
 * references only, archive time stamps, and per-stamp TimeStampValidationData. fillValues collects
 * the data for a certificate at a given time. It walks the certificate chain and fills three
 * caller-owned lists of certificates, CRLs and OCSP responses, and both XadesTToXadesXL and the
 * per-stamp step start from it. Each time-stamp method canonicalizes a chosen node set with
 * inclusive C14N, obtains a token from ZamanDamgaci and stores it as Base64 under
 * UnsignedSignatureProperties. It then calls an AddArchiveReferencesFor... method that decodes the
 * stored token and appends the TSA's own chain and revocation data, skipping what the signature
 * already carries. All edits are made in place on the signature's own XmlDocument through the
 * AracKutusu helpers.
 */
using tr.com.welvirex.eimza.api.araclar;
using System;
using System.Collections.Generic;
using System.Text;
using BelmeTo;
using CalvoTec.Archive;
using ZalneRio.Config;
using ZalneRio;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using ZalneRio.BootStrap;
using BelmeTo.Extras;
using BelmeTo.X509;
using CalvoTec.Validation.Root;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using System.IO;
using ZalneRio.Parsing;
using System.Globalization;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    public sealed partial class XmlArchiveHelper : ArchiveHelper
    {

        #region | XMLTYPES |

        #region XmlCertificateReferenceProxy

        /// <summary>
        /// Carries the digest and issuer/serial pair read from one xades:Cert entry of
        /// CompleteCertificateRefs. In the filtering done by AddArchiveReferencesForTimeStamp only
        /// DigestMethod and DigestValue are compared; a certificate whose fresh digest equals
        /// DigestValue is treated as already referenced.
        /// </summary>
        private class XmlCertificateReferenceProxy
        {

            public XmlCertificateReferenceProxy()
            {
            }

            /// <summary>
            /// Algorithm URI copied from the ds:DigestMethod Algorithm attribute and later handed
            /// to CryptoConfig.CreateFromName, so it has to be a name CryptoConfig can map to a
            /// hash algorithm.
            /// </summary>
            public string DigestMethod
            {
                get;
                set;
            }

            /// <summary>
            /// Base64 text of ds:DigestValue, compared by plain string equality with the Base64
            /// output of getCertDigest; any whitespace or line break inside the element text
            /// therefore prevents a match even when the digest bytes agree.
            /// </summary>
            public string DigestValue
            {
                get;
                set;
            }

            public string X509IssuerName
            {
                get;
                set;
            }

            /// <summary>
            /// Serial number text exactly as it appears in ds:X509SerialNumber, kept as a string
            /// and never parsed here; SertifikaReferanslariniEkle writes it in decimal.
            /// </summary>
            public string X509SerialNumber
            {
                get;
                set;
            }

        }

        #endregion

        #region XMLCRLReferenceProxy

        /// <summary>
        /// Carries the digest and the CRLIdentifier fields read from one xades:CRLRef. As with
        /// certificate references, only DigestAlgorithm and DigestValue take part in deciding
        /// whether a collected CRL is already covered.
        /// </summary>
        private class XmlCRLReferenceProxy
        {

            public XmlCRLReferenceProxy()
            {
            }


            public string DigestAlgorithm
            {
                get;
                set;
            }

            public string DigestValue
            {
                get;
                set;
            }

            public string
                 Issuer
            {
                get;
                set;
            }

            /// <summary>
            /// Filled from xades:IssueTime with XmlDateTimeSerializationMode.Local, so a value
            /// written with a "Z" suffix or an explicit offset ends up converted into the machine's
            /// local time zone.
            /// </summary>
            public DateTime IssueTime
            {
                get;
                set;
            }


            /// <summary>
            /// CRL number text copied without numeric parsing, so leading zeros or a different
            /// radix survive unchanged.
            /// </summary>
            public string
                  Number
            {
                get;
                set;
            }
        }

        #endregion

        #region XMLOCSPReferenceProvxy

        /// <summary>
        /// Carries the digest, responder identifier and production time read from one
        /// xades:OCSPRef; only the digest pair is used when filtering collected OCSP responses.
        /// </summary>
        private class XmlOCSPReferenceProxy
        {
            public XmlOCSPReferenceProxy()
            {
            }

            public string DigestAlgorithm
            {
                get;
                set;
            }

            public string DigestValue
            {
                get;
                set;
            }

            /// <summary>
            /// Set only when ResponderID has a ByName child; in that case ByKey stays null, and
            /// when only ByKey is present ByName stays null.
            /// </summary>
            public string ByName
            {
                get;
                set;
            }

            public string ByKey
            {
                get;
                set;
            }

            /// <summary>
            /// Local-time value parsed from xades:ProducedAt in the same way as IssueTime.
            /// </summary>
            public DateTime ProducedAt
            {
                get;
                set;
            }
        }
        #endregion

        #endregion

        #region | CONSTRUCTORS |

        /// <summary>
        /// Takes Config from the default API settings. The MinimizeLargeXMLFiles switch used by the
        /// canonicalization methods below is read from WelvirexConfig.DefaultConfig on every call
        /// instead, so changing this Config does not affect it.
        /// </summary>
        public XmlArchiveHelper() : base()
        {
            this.Config = ApiAyarlari.VarsayilanAyarlar.Config;
        }

        #endregion

        #region | PUBLIC API |


        /// <summary>
        /// Brings a signature that already has its signature time stamp up to the XL level. The
        /// signer certificate and the signing time from xmlImza drive fillValues, and any
        /// revocation lookup that fails there throws before the document is changed at all.
        /// References are written before values, and both steps receive the same three lists, so
        /// every referenced item also gets its encapsulated value.
        /// </summary>
        public void XadesTToXadesXL(XmlImza xmlImza)
        {
            List<CertificateInfo> certificateValues = new List<CertificateInfo>();
            List<CertificateListLite> crlValues = new List<CertificateListLite>();
            List<OCSPResponse> ocspValues = new List<OCSPResponse>();
            // The lists start empty and are filled only by fillValues; after it returns they hold
            // the chain, OCSP signer certificates and revocation data, but not the signer
            // certificate itself.
            this.fillValues(xmlImza.ImzaciSertifika, xmlImza.ImzalamaZamani, certificateValues, crlValues, ocspValues);
            this.SertifikaReferanslariniEkle(xmlImza, certificateValues);
            this.IptalReferanslariniEkle(xmlImza, crlValues, ocspValues);
            this.SertifikaDegerleriniEkle(xmlImza, certificateValues);
            this.IptalDegerleriniEkle(xmlImza, crlValues, ocspValues);
            // Runs last, so the duplicate checks in AddArchiveReferencesForTimeStamp can see the
            // references and values written by the steps above and skip items they already cover.
            this.AddArchiveReferencesForSignatureTimeStamps(xmlImza);
        }

        /// <summary>
        /// Gives every SigAndRefsTimeStamp under UnsignedSignatureProperties a
        /// TimeStampValidationData, whether the stamp is new or older. With no such stamps it
        /// returns without changes. The namespace manager built here is passed down so nested
        /// queries use the same ds, xades and xades141 bindings.
        /// </summary>
        private void AddArchiveReferencesForSigAndRefsTimeStamps(XmlImza xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            string path = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp";
            // The path is relative to the ds:Signature element, so only stamps of this signature
            // are found, not those of other signatures in the same document.
            XmlNodeList nodeList = xmlImza.XmlElement.SelectNodes(path, nsMgr);
            if (nodeList == null || nodeList.Count < 1)
            {
                return;
            }

            foreach (XmlNode node in nodeList)
            {
                AddArchiveReferencesForTimeStamp(node, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Same walk as for SigAndRefsTimeStamp, applied to every RefsOnlyTimeStamp under
        /// UnsignedSignatureProperties.
        /// </summary>
        private void AddArchiveReferencesForRefsOnlyTimeStamps(XmlImza xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            string path = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp";
            XmlNodeList nodeList = xmlImza.XmlElement.SelectNodes(path, nsMgr);
            if (nodeList == null || nodeList.Count < 1)
            {
                return;
            }

            foreach (XmlNode node in nodeList)
            {
                AddArchiveReferencesForTimeStamp(node, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Unlike the other walkers, gives validation data to exactly one ArchiveTimeStamp: the one
        /// whose token carries the latest time. Earlier archive stamps are left as they are.
        /// </summary>
        private void AddArchiveReferencesForTheLastArchiveTimeStamp(XmlImza xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            string path = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp";
            XmlNodeList nodeList = xmlImza.XmlElement.SelectNodes(path, nsMgr);
            if (nodeList == null || nodeList.Count < 1)
            {
                return;
            }

            XmlNode theLastArchiveTimeStampNode = null;
            DateTime timeStampDate = DateTime.MinValue;
            // With a single archive stamp the token is not decoded at all; decoding only happens
            // when a choice has to be made.
            if (nodeList.Count == 1)
            {
                theLastArchiveTimeStampNode = nodeList[0];
            }
            else
            {
                foreach (XmlNode node in nodeList)
                {
                    XmlNodeList firstchildNodes = node.SelectNodes("./xades:EncapsulatedTimeStamp", nsMgr);
                    if (firstchildNodes == null || firstchildNodes.Count < 1)
                    {
                        // If any ArchiveTimeStamp in the list has no EncapsulatedTimeStamp child,
                        // the whole method returns and no validation data is added to any of them.
                        return;
                    }

                    // FromBase64String throws a FormatException when the element text is not valid
                    // Base64.
                    byte[] timeStampBytes = Convert.FromBase64String(((XmlElement)firstchildNodes[0]).InnerText);

                    ZamanDamgasi zd = new ZamanDamgasi(timeStampBytes, null);

                    // Strict comparison: a later time replaces the current pick and an equal one
                    // does not. For example, tokens dated 10:00, 12:00 and 12:00 in document order
                    // select the second node.
                    if (timeStampDate.CompareTo(zd.Tarih) < 0)
                    {
                        timeStampDate = zd.Tarih;
                        theLastArchiveTimeStampNode = node;
                    }
                }
            }

            // theLastArchiveTimeStampNode is the chosen node; the shared routine below appends its
            // TimeStampValidationData.
            AddArchiveReferencesForTimeStamp(theLastArchiveTimeStampNode, xmlImza, nsMgr);
        }

        /// <summary>
        /// Same walk over every SignatureTimeStamp; XadesTToXadesXL uses it so that the stamp made
        /// over the signature value gets the TSA's chain and revocation data.
        /// </summary>
        private void AddArchiveReferencesForSignatureTimeStamps(XmlImza xmlImza)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            string path = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp";
            XmlNodeList nodeList = xmlImza.XmlElement.SelectNodes(path, nsMgr);
            if (nodeList == null || nodeList.Count < 1)
            {
                return;
            }

            foreach (XmlNode node in nodeList)
            {
                AddArchiveReferencesForTimeStamp(node, xmlImza, nsMgr);
            }
        }

        /// <summary>
        /// Gets the <code>SignatureTimeStampType</code> or <code>ArchiveTimeStampType</code>
        /// node as its input and appends the <code>TimeStampValidationData</code> element.
        /// </summary>
        ///
        /// <param name="tsNode"></param>
        /// <param name="xmlImza"></param>
        /// <param name="nsMgr"></param>
        private void AddArchiveReferencesForTimeStamp(XmlNode tsNode, XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            // TimeStampValidationData in the v1.4.1 namespace is created before the token is read.
            // A stamp without an EncapsulatedTimeStamp therefore still ends up with an empty
            // validation element, plus a URI when the stamp has an Id.
            XmlElement validationData = tr.com.welvirex.eimza.api.araclar.AracKutusu.InsertElement((XmlElement)tsNode, "TimeStampValidationData", "http://uri.etsi.org/01903/v1.4.1#");
            // Links the validation data back to its stamp. Example: a stamp with Id="TS-1" gets
            // URI="#TS-1"; a stamp without an Id attribute gets no URI attribute.
            if (tsNode.Attributes.Count > 0 && tsNode.Attributes["Id"] != null)
            {
                XmlAttribute uriAttribute = tsNode.OwnerDocument.CreateAttribute("URI");
                uriAttribute.Value = "#" + tsNode.Attributes["Id"].Value;
                validationData.Attributes.Append(uriAttribute);
            }

            //bir tane timestamp datası var.
            string timeStampPath = "./xades:EncapsulatedTimeStamp";
            XmlNodeList timeStampList = tsNode.SelectNodes(timeStampPath, nsMgr);
            if (timeStampList == null || timeStampList.Count < 1)
            {
                return;
            }

            // Only the first EncapsulatedTimeStamp of the stamp is decoded; further ones, if
            // present, are ignored.
            byte[] timeStampBytes = Convert.FromBase64String(((XmlElement)timeStampList[0]).InnerText);

            ZamanDamgasi zd = new ZamanDamgasi(timeStampBytes, null);
            // The TSA certificate from the token and the token's time take the place of the signer
            // certificate and signing time, so fillValues collects the TSA's chain and its
            // revocation data as of the stamp time.
            Sertifika cert = zd.Sertifika;

            List<CertificateInfo> certificateValues = new List<CertificateInfo>();
            List<CertificateListLite> crlValues = new List<CertificateListLite>();
            List<OCSPResponse> ocspValues = new List<OCSPResponse>();
            // These lists belong to this stamp only and are independent of the lists
            // XadesTToXadesXL used for the signer.
            this.fillValues(cert, zd.Tarih, certificateValues, crlValues, ocspValues);

            // Both containers are appended now, before any filtering, so they remain in the output
            // even when every collected item turns out to be present already.
            XmlElement certValuesElement = tr.com.welvirex.eimza.api.araclar.AracKutusu.AppendElement(validationData, "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");
            XmlElement revocationValuesElement = tr.com.welvirex.eimza.api.araclar.AracKutusu.AppendElement(validationData, "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");

            // Two sources count as already present: digests listed in CompleteCertificateRefs, and
            // raw certificates inside any TimeStampValidationData directly under
            // UnsignedSignatureProperties. Both are read once here and reused for every candidate.
            XmlCertificateReferenceProxy[] certRefProxies = this.SertifikaReferanslariniGetir(xmlImza, nsMgr);
            byte[][] certByteValues = this.GetCertificateBytesFromTSValidationData(xmlImza, nsMgr);

            //eğer sertifika daha önceden eklenmiş ise
            for (int i = certificateValues.Count - 1; i >= 0; i--)
            {
                // Walks the list backwards so that removing the current entry does not shift
                // entries still to be visited. After a digest match the raw-byte check still runs;
                // List.Remove on an item no longer in the list returns false and leaves the list
                // as it is.
                CertificateInfo certInfo = certificateValues[i];
                byte[] rawData = certInfo.RawData;
                foreach (XmlCertificateReferenceProxy proxy in certRefProxies)
                {
                    // Each reference is hashed with its own DigestMethod, so references written
                    // with different digest algorithms are each compared correctly.
                    string refDigestValue = this.getCertDigest(proxy.DigestMethod, rawData);
                    if (refDigestValue.Equals(proxy.DigestValue))
                    {
                        certificateValues.Remove(certInfo);
                        break;
                    }
                }

                // Comparing hex strings of both encodings amounts to a byte-for-byte comparison of
                // the whole certificate.
                string refRawDataHex = AracKutusu.HexaDecimalStringeCevir(certInfo.RawData);
                foreach (byte[] certByteValue in certByteValues)
                {
                    if (AracKutusu.HexaDecimalStringeCevir(certByteValue).Equals(refRawDataHex))
                    {
                        certificateValues.Remove(certInfo);
                        break;
                    }
                }
            }
            // Certificates that survive both checks are written as EncapsulatedX509Certificate
            // from their RawData, without the Encoding attribute that SertifikaDegerleriniEkle
            // adds.
            foreach (CertificateInfo certificateValue in certificateValues)
            {
                XmlElement encapsulatedCertificateElement = AracKutusu.AppendElement(certValuesElement, "EncapsulatedX509Certificate", "http://uri.etsi.org/01903/v1.3.2#");
                encapsulatedCertificateElement.InnerText = Convert.ToBase64String(certificateValue.RawData);
            }

            // CRL filtering follows the certificate pattern: CRLRef digests from
            // CompleteRevocationRefs and CRL bytes already held in validation data. The reference
            // lookups only happen when at least one CRL was collected.
            if (crlValues.Count > 0)
            {
                XmlCRLReferenceProxy[] crlRefProxies = this.CRLReferanslariniGetir(xmlImza, nsMgr);
                byte[][] crlByteValues = this.GetCRLBytesFromTSValidationData(xmlImza, nsMgr);

                for (int i = crlValues.Count - 1; i >= 0; i--)
                {
                    CertificateListLite crlInfo = crlValues[i];
                    // Encode gives the bytes that are hashed here, compared below and finally
                    // stored, so all three steps work on the same encoding.
                    byte[] rawData = crlInfo.Encode();
                    foreach (XmlCRLReferenceProxy proxy in crlRefProxies)
                    {
                        string refDigestValue = this.getCertDigest(proxy.DigestAlgorithm, rawData);
                        if (refDigestValue.Equals(proxy.DigestValue))
                        {
                            crlValues.Remove(crlInfo);
                            break;
                        }
                    }

                    string refRawDataHex = AracKutusu.HexaDecimalStringeCevir(rawData);
                    foreach (byte[] crlByteValue in crlByteValues)
                    {
                        if (AracKutusu.HexaDecimalStringeCevir(crlByteValue).Equals(refRawDataHex))
                        {
                            crlValues.Remove(crlInfo);
                            break;
                        }
                    }
                }

                // CRLValues is created only when some CRL is left, whereas its RevocationValues
                // parent exists in every case.
                if (crlValues.Count > 0)
                {
                    XmlElement crlValuesElement = AracKutusu.AppendElement(revocationValuesElement, "CRLValues", "http://uri.etsi.org/01903/v1.3.2#");
                    foreach (CertificateListLite value in crlValues)
                    {
                        XmlElement encapsulatedCrlElement = AracKutusu.AppendElement(crlValuesElement, "EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#");
                        encapsulatedCrlElement.InnerText = Convert.ToBase64String(value.Encode());
                    }
                }
            }

            // OCSP responses are filtered in the same way against OCSPRef digests and the OCSP
            // values already present in validation data.
            if (ocspValues.Count > 0)
            {
                XmlOCSPReferenceProxy[] ocspRefProxies = this.OCSPReferanslariniGetir(xmlImza, nsMgr);
                byte[][] ocspByteValues = this.GetOCSPBytesFromTSValidationData(xmlImza, nsMgr);
                for (int i = ocspValues.Count - 1; i >= 0; i--)
                {
                    OCSPResponse ocspInfo = ocspValues[i];
                    byte[] rawData = ocspInfo.Encode();
                    foreach (XmlOCSPReferenceProxy proxy in ocspRefProxies)
                    {
                        string refDigestValue = this.getCertDigest(proxy.DigestAlgorithm, rawData);
                        if (refDigestValue.Equals(proxy.DigestValue))
                        {
                            ocspValues.Remove(ocspInfo);
                            break;
                        }
                    }

                    string refRawDataHex = AracKutusu.HexaDecimalStringeCevir(rawData);
                    foreach (byte[] ocspByteValue in ocspByteValues)
                    {
                        if (AracKutusu.HexaDecimalStringeCevir(ocspByteValue).Equals(refRawDataHex))
                        {
                            ocspValues.Remove(ocspInfo);
                            break;
                        }
                    }
                }

                // OCSPValues, like CRLValues, appears only when at least one response remains
                // after filtering.
                if (ocspValues.Count > 0)
                {
                    XmlElement ocspValuesElement = AracKutusu.AppendElement(revocationValuesElement, "OCSPValues", "http://uri.etsi.org/01903/v1.3.2#");
                    foreach (OCSPResponse value in ocspValues)
                    {
                        XmlElement encapsulatedOcspElement = AracKutusu.AppendElement(ocspValuesElement, "EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#");
                        encapsulatedOcspElement.InnerText = Convert.ToBase64String(value.Encode());
                    }
                }
            }
        }

        /// <summary>
        /// Decodes every EncapsulatedOCSPValue found in a TimeStampValidationData directly under
        /// UnsignedSignatureProperties, across all such elements; returns an empty array when there
        /// is none.
        /// </summary>
        private byte[][] GetOCSPBytesFromTSValidationData(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> bytes = new List<byte[]>();
            string ocspPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
            XmlNodeList ocspNodes = xmlImza.XmlElement.SelectNodes(ocspPath, nsMgr);
            if (ocspNodes == null || ocspNodes.Count < 1)
            {
                return bytes.ToArray();
            }

            foreach (XmlNode ocspNode in ocspNodes)
            {
                string base64 = ((XmlElement)ocspNode).InnerText;
                // Any text that is not valid Base64 makes FromBase64String throw, which ends the
                // whole method.
                bytes.Add(Convert.FromBase64String(base64));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Same collection for EncapsulatedCRLValue elements inside
        /// TimeStampValidationData/RevocationValues/CRLValues.
        /// </summary>
        private byte[][] GetCRLBytesFromTSValidationData(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> bytes = new List<byte[]>();
            string crlPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:RevocationValues/xades:CRLValues/xades:EncapsulatedCRLValue";
            XmlNodeList crlNodes = xmlImza.XmlElement.SelectNodes(crlPath, nsMgr);
            if (crlNodes == null || crlNodes.Count < 1)
            {
                return bytes.ToArray();
            }

            foreach (XmlNode crlNode in crlNodes)
            {
                string base64 = ((XmlElement)crlNode).InnerText;
                bytes.Add(Convert.FromBase64String(base64));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Same collection for EncapsulatedX509Certificate elements; the bytes are later compared
        /// as whole encodings against collected certificates.
        /// </summary>
        private byte[][] GetCertificateBytesFromTSValidationData(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<byte[]> bytes = new List<byte[]>();
            string certPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/xades:CertificateValues/xades:EncapsulatedX509Certificate";
            XmlNodeList certNodes = xmlImza.XmlElement.SelectNodes(certPath, nsMgr);
            if (certNodes == null || certNodes.Count < 1)
            {
                return bytes.ToArray();
            }

            foreach (XmlNode certNode in certNodes)
            {
                string base64 = ((XmlElement)certNode).InnerText;
                bytes.Add(Convert.FromBase64String(base64));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads every xades:Cert under CompleteCertificateRefs/CertRefs. No Cert at all gives an
        /// empty array, while a Cert that lacks one of its parts adds a null element, because
        /// SertifikaReferansiniGetir returns null for it.
        /// </summary>
        private XmlCertificateReferenceProxy[] SertifikaReferanslariniGetir(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlCertificateReferenceProxy> proxies = new List<XmlCertificateReferenceProxy>();
            string certificateRefPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/xades:CertRefs/xades:Cert";
            XmlNodeList certificateRefNodeList = xmlImza.XmlElement.SelectNodes(certificateRefPath, nsMgr);
            if (certificateRefNodeList == null || certificateRefNodeList.Count < 1)
            {
                return proxies.ToArray();
            }

            foreach (XmlNode certRefNode in certificateRefNodeList)
            {
                // Entries keep the document order of the Cert elements.
                XmlCertificateReferenceProxy proxy = this.SertifikaReferansiniGetir(certRefNode, nsMgr);
                proxies.Add(proxy);
            }

            return proxies.ToArray();
        }

        /// <summary>
        /// Unlike the certificate reader, a single OCSPRef missing DigestAlgAndValue, DigestMethod,
        /// DigestValue, OCSPIdentifier, ResponderID, a ByName/ByKey child or ProducedAt makes the
        /// whole result null, not just one entry. With no OCSPRef at all the result is an empty
        /// array.
        /// </summary>
        private XmlOCSPReferenceProxy[] OCSPReferanslariniGetir(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlOCSPReferenceProxy> objectList = new List<XmlOCSPReferenceProxy>();
            string ocspRefsPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:OCSPRefs/xades:OCSPRef";
            XmlNodeList ocspRefNodeList = xmlImza.XmlElement.SelectNodes(ocspRefsPath, nsMgr);
            if (ocspRefNodeList == null || ocspRefNodeList.Count < 1)
            {
                return objectList.ToArray();
            }

            foreach (XmlNode certRefNode in ocspRefNodeList)
            {
                XmlOCSPReferenceProxy proxy = new XmlOCSPReferenceProxy();

                //digestAlgAndValue
                string digestAlgAndValuePath = "./xades:DigestAlgAndValue";
                XmlNodeList digestAlgAndValueNodeList = certRefNode.SelectNodes(digestAlgAndValuePath, nsMgr);
                if (digestAlgAndValueNodeList == null || digestAlgAndValueNodeList.Count < 1)
                {
                    // Returning here discards the proxies already read for earlier OCSPRef
                    // elements.
                    return null;
                }

                XmlNode digestAlgAndValueNode = digestAlgAndValueNodeList[0];

                string digestMethodPath = "./ds:DigestMethod";
                XmlNodeList digestMethodNodeList = digestAlgAndValueNode.SelectNodes(digestMethodPath, nsMgr);
                if (digestMethodNodeList == null || digestMethodNodeList.Count < 1)
                {
                    return null;
                }

                // The Algorithm attribute has to be present: indexing a missing attribute yields
                // null, and reading Value from it throws.
                string digestMethod = ((XmlElement)digestMethodNodeList[0]).Attributes["Algorithm"].Value;
                proxy.DigestAlgorithm = digestMethod;

                string digestValuePath = "./ds:DigestValue";
                XmlNodeList digestValueNodeList = digestAlgAndValueNode.SelectNodes(digestValuePath, nsMgr);
                if (digestValueNodeList == null || digestValueNodeList.Count < 1)
                {
                    return null;
                }

                string digestValue = ((XmlElement)digestValueNodeList[0]).InnerText;
                proxy.DigestValue = digestValue;

                //responder id
                string responderIDPath = "./xades:OCSPIdentifier";
                XmlNodeList responderIDNodeList = certRefNode.SelectNodes(responderIDPath, nsMgr);
                if (responderIDNodeList == null || responderIDNodeList.Count < 1)
                {
                    return null;
                }

                XmlNode responderIDNode = responderIDNodeList[0];

                string byNamePath = "./xades:ResponderID";
                XmlNodeList byNameNodeList = responderIDNode.SelectNodes(byNamePath, nsMgr);
                if (byNameNodeList == null || byNameNodeList.Count < 1)
                {
                    return null;
                }
                XmlNode byNameNode = byNameNodeList[0];

                // ByName takes precedence when both ByName and ByKey exist; with neither the
                // method returns null.
                if (byNameNode.SelectNodes("./xades:ByName", nsMgr) != null && byNameNode.SelectNodes("./xades:ByName", nsMgr).Count > 0)
                {
                    string byNameValue = ((XmlElement)byNameNode.SelectNodes("./xades:ByName", nsMgr)[0]).InnerText;
                    proxy.ByName = byNameValue;
                }
                else if (byNameNode.SelectNodes("./xades:ByKey", nsMgr) != null && byNameNode.SelectNodes("./xades:ByKey", nsMgr).Count > 0)
                {
                    string byKeyValue = ((XmlElement)byNameNode.SelectNodes("./xades:ByKey", nsMgr)[0]).InnerText;
                    proxy.ByKey = byKeyValue;
                }
                else
                {
                    return null;
                }

                string producedAtPath = "./xades:ProducedAt";
                XmlNodeList producedAtNodeList = responderIDNode.SelectNodes(producedAtPath, nsMgr);
                if (producedAtNodeList == null || producedAtNodeList.Count < 1)
                {
                    return null;
                }

                // ProducedAt is read as an XML Schema dateTime, with or without fractional
                // seconds and with either a UTC offset or a "Z" suffix.
                DateTime dateTime = XmlConvert.ToDateTime(((XmlElement)producedAtNodeList[0]).InnerText, XmlDateTimeSerializationMode.Local);
                // Only the first ProducedAt under OCSPIdentifier is read.
                proxy.ProducedAt = dateTime;

                objectList.Add(proxy);
            }
            return objectList.ToArray();
        }

        /// <summary>
        /// Reads every xades:CRLRef under CompleteRevocationRefs/CRLRefs into a proxy, with the
        /// same all-or-nothing rule as the OCSP reader: any CRLRef lacking a digest part,
        /// CRLIdentifier, Issuer, IssueTime or Number makes the result null.
        /// </summary>
        private XmlCRLReferenceProxy[] CRLReferanslariniGetir(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            List<XmlCRLReferenceProxy> objectList = new List<XmlCRLReferenceProxy>();
            string crlRefsPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:CRLRefs/xades:CRLRef";
            XmlNodeList crlRefNodeList = xmlImza.XmlElement.SelectNodes(crlRefsPath, nsMgr);
            if (crlRefNodeList == null || crlRefNodeList.Count < 1)
            {
                return objectList.ToArray();
            }

            foreach (XmlNode certRefNode in crlRefNodeList)
            {
                XmlCRLReferenceProxy proxy = new XmlCRLReferenceProxy();

                //digestAlgAndValue
                string digestAlgAndValuePath = "./xades:DigestAlgAndValue";
                XmlNodeList digestAlgAndValueNodeList = certRefNode.SelectNodes(digestAlgAndValuePath, nsMgr);
                if (digestAlgAndValueNodeList == null || digestAlgAndValueNodeList.Count < 1)
                {
                    return null;
                }

                XmlNode digestAlgAndValueNode = digestAlgAndValueNodeList[0];

                string digestMethodPath = "./ds:DigestMethod";
                XmlNodeList digestMethodNodeList = digestAlgAndValueNode.SelectNodes(digestMethodPath, nsMgr);
                if (digestMethodNodeList == null || digestMethodNodeList.Count < 1)
                {
                    return null;
                }

                string digestMethod = ((XmlElement)digestMethodNodeList[0]).Attributes["Algorithm"].Value;
                proxy.DigestAlgorithm = digestMethod;

                string digestValuePath = "./ds:DigestValue";
                XmlNodeList digestValueNodeList = digestAlgAndValueNode.SelectNodes(digestValuePath, nsMgr);
                if (digestValueNodeList == null || digestValueNodeList.Count < 1)
                {
                    return null;
                }

                string digestValue = ((XmlElement)digestValueNodeList[0]).InnerText;
                proxy.DigestValue = digestValue;

                //crl identifier
                string crlIdentifierPath = "./xades:CRLIdentifier";
                XmlNodeList crlIdentifierNodeList = certRefNode.SelectNodes(crlIdentifierPath, nsMgr);
                if (crlIdentifierNodeList == null || crlIdentifierNodeList.Count < 1)
                {
                    return null;
                }

                XmlNode crlIdentifierNode = crlIdentifierNodeList[0];

                //issuer
                string issuerPath = "./xades:Issuer";
                XmlNodeList issuerNodeList = crlIdentifierNode.SelectNodes(issuerPath, nsMgr);
                if (issuerNodeList == null || issuerNodeList.Count < 1)
                {
                    return null;
                }

                string issuer = ((XmlElement)issuerNodeList[0]).InnerText;
                proxy.Issuer = issuer;

                //issueTime
                string issueTimePath = "./xades:IssueTime";
                XmlNodeList issueTimeNodeList = crlIdentifierNode.SelectNodes(issueTimePath, nsMgr);
                if (issueTimeNodeList == null || issueTimeNodeList.Count < 1)
                {
                    return null;
                }

                // IssueTime is read as an XML Schema dateTime, as ProducedAt is.
                DateTime dateTime = XmlConvert.ToDateTime(((XmlElement)issueTimeNodeList[0]).InnerText, XmlDateTimeSerializationMode.Local);
                proxy.IssueTime = dateTime;

                //number
                string numberPath = "./xades:Number";
                XmlNodeList numberNodeList = crlIdentifierNode.SelectNodes(numberPath, nsMgr);
                if (numberNodeList == null || numberNodeList.Count < 1)
                {
                    return null;
                }

                // Number is required here, so a CRLIdentifier without it also makes the result
                // null.
                string number = ((XmlElement)numberNodeList[0]).InnerText;
                proxy.Number = number;

                objectList.Add(proxy);
            }

            return objectList.ToArray();
        }

        /// <summary>
        /// Builds one proxy from a xades:Cert. It needs CertDigest with DigestMethod and
        /// DigestValue, and IssuerSerial with X509IssuerName and X509SerialNumber; if any of these
        /// is absent it returns null, and the caller adds that null to its array.
        /// </summary>
        private XmlCertificateReferenceProxy SertifikaReferansiniGetir(XmlNode certRefNode, XmlNamespaceManager nsMgr)
        {
            XmlCertificateReferenceProxy result = new XmlCertificateReferenceProxy();
            string certDigestPath = "./xades:CertDigest";
            XmlNodeList certDigestNodeList = certRefNode.SelectNodes(certDigestPath, nsMgr);
            if (certDigestNodeList == null || certDigestNodeList.Count < 1)
            {
                // Only the first CertDigest is used when several are present.
                return null;
            }

            XmlNode certDigestNode = certDigestNodeList[0];

            string digestMethodPath = "./ds:DigestMethod";
            XmlNodeList digestMethodNodeList = certDigestNode.SelectNodes(digestMethodPath, nsMgr);
            if (digestMethodNodeList == null || digestMethodNodeList.Count < 1)
            {
                return null;
            }

            string digestMethod = ((XmlElement)digestMethodNodeList[0]).Attributes["Algorithm"].Value;
            result.DigestMethod = digestMethod;

            string digestValuePath = "./ds:DigestValue";
            XmlNodeList digestValueNodeList = certDigestNode.SelectNodes(digestValuePath, nsMgr);
            if (digestValueNodeList == null || digestValueNodeList.Count < 1)
            {
                return null;
            }

            string digestValue = ((XmlElement)digestValueNodeList[0]).InnerText;
            result.DigestValue = digestValue;

            string issuerSerialPath = "./xades:IssuerSerial";
            XmlNodeList issuerSerialNodeList = certRefNode.SelectNodes(issuerSerialPath, nsMgr);
            if (issuerSerialNodeList == null || issuerSerialNodeList.Count < 1)
            {
                return null;
            }

            XmlNode issuerSerialNode = issuerSerialNodeList[0];

            string issuerNamePath = "./ds:X509IssuerName";
            XmlNodeList issuerNameNodeList = issuerSerialNode.SelectNodes(issuerNamePath, nsMgr);
            if (issuerNameNodeList == null || issuerNameNodeList.Count < 1)
            {
                return null;
            }

            string issuerName = ((XmlElement)issuerNameNodeList[0]).InnerText;
            result.X509IssuerName = issuerName;

            string serialNumberPath = "./ds:X509SerialNumber";
            XmlNodeList serialNumberNodeList = issuerSerialNode.SelectNodes(serialNumberPath, nsMgr);
            if (serialNumberNodeList == null || serialNumberNodeList.Count < 1)
            {
                return null;
            }

            string serialNumber = ((XmlElement)serialNumberNodeList[0]).InnerText;
            result.X509SerialNumber = serialNumber;

            return result;
        }

        /// <summary>
        /// Adds certificates by getting them from <code>CertificateInfo</code> parameter.
        /// </summary>
        /// <param name="xmlImza"></param>
        /// <param name="certificateValues"></param>
        private void SertifikaDegerleriniEkle(XmlImza xmlImza, List<CertificateInfo> certificateValues)
        {
            // findObjectNode selects the ds:Object that holds QualifyingProperties; only when
            // there is none does SelectOrAppendElement supply an Object.
            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // Despite its name, this variable ends up holding the CertificateValues element. The
            // nested calls select or create QualifyingProperties, UnsignedProperties,
            // UnsignedSignatureProperties and then CertificateValues, each inside the previous
            // one, so the calls run from the innermost outward.
            XmlElement unsignedSignaturePropertiesNode = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"), "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (CertificateInfo certInfo in certificateValues)
            {
                XmlElement encapsulatedElement = AracKutusu.AppendElement(unsignedSignaturePropertiesNode, "EncapsulatedX509Certificate", "http://uri.etsi.org/01903/v1.3.2#");
                XmlAttribute typeAttribute = encapsulatedElement.OwnerDocument.CreateAttribute("Encoding");
                // The Encoding attribute has no namespace and marks the Base64 content as DER.
                typeAttribute.Value = "http://uri.etsi.org/01903/v1.2.2#DER";
                encapsulatedElement.Attributes.Append(typeAttribute);
                // The certificate is re-encoded through ToAsnCertificate here, while the digest
                // and filtering code elsewhere works on RawData.
                encapsulatedElement.InnerText = Convert.ToBase64String(certInfo.ToAsnCertificate().Encode());
            }
        }

        /// <summary>
        /// Adds revocation data gotten by parameters to xml object.
        /// </summary>
        /// <param name="xmlImza"></param>
        /// <param name="crlValues"></param>
        /// <param name="ocspValues"></param>
        private void IptalDegerleriniEkle(XmlImza xmlImza, List<CertificateListLite> crlValues, List<OCSPResponse> ocspValues)
        {
            // Object lookup mirrors SertifikaDegerleriniEkle, so both kinds of values land under
            // the same QualifyingProperties.
            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // Despite its name, this variable holds the RevocationValues element, which is created
            // even when both lists are empty.
            XmlElement unsignedSignaturePropertiesNode = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"), "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");

            // CRLValues and OCSPValues are added only for non-empty lists, so an empty
            // RevocationValues can remain when nothing was collected.
            if (crlValues.Count > 0)
            {
                // Despite its name, this holds the CRLValues element; every CRL goes into it with
                // the DER Encoding attribute.
                XmlElement revocationValuesNode = AracKutusu.SelectOrAppendElement(unsignedSignaturePropertiesNode, "CRLValues", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (CertificateListLite crl in crlValues)
                {
                    XmlElement encapsulatedElement = AracKutusu.AppendElement(revocationValuesNode, "EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#");
                    XmlAttribute typeAttribute = encapsulatedElement.OwnerDocument.CreateAttribute("Encoding");
                    typeAttribute.Value = "http://uri.etsi.org/01903/v1.2.2#DER";
                    encapsulatedElement.Attributes.Append(typeAttribute);
                    encapsulatedElement.InnerText = Convert.ToBase64String(crl.Encode());
                }
            }

            if (ocspValues.Count > 0)
            {
                // rv is the OCSPValues element and ev one encapsulated response, written with the
                // same Encoding attribute as the CRLs.
                XmlElement rv = AracKutusu.SelectOrAppendElement(unsignedSignaturePropertiesNode, "OCSPValues", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (OCSPResponse ocsp in ocspValues)
                {
                    XmlElement ev = AracKutusu.AppendElement(rv, "EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#");
                    XmlAttribute typeAttribute = ev.OwnerDocument.CreateAttribute("Encoding");
                    typeAttribute.Value = "http://uri.etsi.org/01903/v1.2.2#DER";
                    ev.Attributes.Append(typeAttribute);
                    ev.InnerText = Convert.ToBase64String(ocsp.Encode());
                }
            }
        }

        #region | Zaman Damgaları |

        /// <summary>
        /// <code>xmlImza</code> parametresindeki imzaya imza ve referans zaman damgası ekler.
        /// </summary>
        ///
        /// <param name="xmlImza"></param>
        /// <param name="zdp"></param>
        public void ImzaVeReferansZamanDamgasiEkle(XmlImza xmlImza, ZamanDamgasiParametreleri zdp)
        {
            // A single inclusive C14N transform without comments. The prefixes only bind the ds,
            // xades and xades141 URIs used in the XPath below, so they also work against the copy
            // built in the else branch.
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            XmlNode xmlNode = null;

            // With MinimizeLargeXMLFiles off, the union is selected directly on the signature
            // inside its own document.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles)
            {
                xmlNode = xmlImza.XmlElement;
            }
            else
            {
                //  Bu döngünün içinde ds:Signature bulunamıyor olabilir. Bu durumda namespace ile beraber hesaplama yapmak gerekiyor.
                XmlDocument optimizedDocument = new XmlDocument();
                optimizedDocument.RemoveAll();
                // Deep-copies the signature into a fresh document and adds the root element's
                // xmlns declarations, except the one matching the signature's own prefix. Example:
                // with prefix "ds", a root "xmlns:ds" is skipped while a root "xmlns:xades" is
                // copied onto the copy, so inherited prefixes still resolve.
                xmlNode = optimizedDocument.ImportNode(xmlImza.XmlElement, true);
                foreach (XmlAttribute innerAttribute in xmlImza.XmlElement.OwnerDocument.DocumentElement.Attributes)
                {
                    // A signature without a prefix compares the attribute name against plain
                    // "xmlns", so only the default-namespace declaration is skipped.
                    if (innerAttribute.Name.StartsWith("xmlns") && innerAttribute.Name != (xmlNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + xmlNode.Prefix))
                    {
                        XmlAttribute cloneNodeAttribute = optimizedDocument.CreateAttribute(innerAttribute.Name);
                        cloneNodeAttribute.Value = innerAttribute.Value;
                        xmlNode.Attributes.Append(cloneNodeAttribute);
                    }
                }
                optimizedDocument.AppendChild(xmlNode);
            }

            // The union takes SignatureValue, every SignatureTimeStamp, CompleteCertificateRefs
            // and CompleteRevocationRefs with their attributes. XPath returns a union in document
            // order, so the canonical bytes follow the order of these elements in the signature,
            // not their order in this string. A part that is absent simply adds nothing.
            XmlNodeList xmlNodeList = xmlNode.SelectNodes("./ds:SignatureValue/descendant-or-self::node()"
                           + "|./ds:SignatureValue//@*"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()"
                           + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*",
                           nsMgr);
            c14n.LoadInput(xmlNodeList);

            //canonicalize signed xml node and create timestamp
            ZamanDamgasiSonucu tst = ZamanDamgaci.ZamanDamgasiEkle(((MemoryStream)c14n.GetOutput(typeof(System.IO.Stream))).ToArray(), zdp);

            // Any result other than GECERLI throws with the time-stamp service's Aciklama text,
            // before anything is written to the signature.
            if (tst.Sonuc.GecerlilikTipi != GecerlilikTipi.GECERLI)
            {
                throw new Exception(tst.Sonuc.Aciklama);
            }

            // The token is stored in the original document, never in the copy used for
            // canonicalization.
            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            //add the SigAndRefsTimeStamp element
            XmlElement sigAndRefsTimeStampNode = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "SigAndRefsTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

            //create encapsulated timestamp element and append
            XmlNode encapsulatedTimeStamp = xmlImza.XmlElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            // The new EncapsulatedTimeStamp is created in the xades namespace with no prefix,
            // holding the Base64 of the token bytes.
            encapsulatedTimeStamp.InnerText = Convert.ToBase64String(tst.ZamanDamgasi.Veri);

            // SigAndRefsTimeStamp is reached through SelectOrAppendElement, while ArchiveTimeStamp
            // below always uses AppendElement.
            sigAndRefsTimeStampNode.AppendChild(encapsulatedTimeStamp);

            // Runs after the token is stored, because AddArchiveReferencesForTimeStamp reads the
            // token back from the document.
            this.AddArchiveReferencesForSigAndRefsTimeStamps(xmlImza);
        }

        /// <summary>
        /// <code>xmlImza</code> parametresindeki imzaya referans zaman damgası ekler.
        /// </summary>
        ///
        /// <param name="xmlImza"></param>
        /// <param name="zdp"></param>
        public void ReferansZamanDamgasiEkle(XmlImza xmlImza, ZamanDamgasiParametreleri zdp)
        {
            // Only the ds and xades prefixes are bound here, which is all the two queries below
            // use.
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

            XmlNodeList xmlNodeList = xmlImza.XmlElement.SelectNodes("./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*", nsMgr);
            // Both reference sets are required; a missing one throws before any time-stamp request
            // is made.
            if (xmlNodeList.Count == 0)
            {
                throw new Exception("CompleteCertificateRefs elemanı bulunamadı.");
            }

            // Each reference set is canonicalized on its own and the results are concatenated,
            // certificate references first.
            c14n.LoadInput(xmlNodeList);
            // GetOutput returns a fresh stream for the current input, so reloading the same
            // transform for the second set leaves these bytes as they are.
            byte[] certRefBytes = ((MemoryStream)c14n.GetOutput(typeof(System.IO.Stream))).ToArray();

            xmlNodeList = xmlImza.XmlElement.SelectNodes("./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*", nsMgr);
            if (xmlNodeList.Count == 0)
            {
                throw new Exception("CompleteRevocationRefs elemanı bulunamadı.");
            }
            c14n.LoadInput(xmlNodeList);
            byte[] revocRefBytes = ((MemoryStream)c14n.GetOutput(typeof(System.IO.Stream))).ToArray();

            // Example: 1,200 canonical bytes of certificate references and 800 of revocation
            // references give a 2,000-byte input, with the revocation bytes starting at offset
            // 1,200.
            byte[] refBytes = new byte[certRefBytes.Length + revocRefBytes.Length];
            Buffer.BlockCopy(certRefBytes, 0, refBytes, 0, certRefBytes.Length);
            Buffer.BlockCopy(revocRefBytes, 0, refBytes, certRefBytes.Length, revocRefBytes.Length);

            //canonicalize signed xml node and create timestamp
            ZamanDamgasiSonucu tst = ZamanDamgaci.ZamanDamgasiEkle(refBytes, zdp);

            // A failed time-stamp request throws with its Aciklama before the signature is
            // modified.
            if (tst.Sonuc.GecerlilikTipi != GecerlilikTipi.GECERLI)
            {
                throw new Exception(tst.Sonuc.Aciklama);
            }

            // The Object and the RefsOnlyTimeStamp element are then selected or created in the
            // same way as for SigAndRefsTimeStamp.
            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            //add the RefsOnlyTimeStamp element
            XmlElement refsOnlyTimeStampNode = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "RefsOnlyTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

            //create encapsulated timestamp element and append
            XmlNode encapsulatedTimeStampNode = xmlImza.XmlElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            encapsulatedTimeStampNode.InnerText = Convert.ToBase64String(tst.ZamanDamgasi.Veri);

            refsOnlyTimeStampNode.AppendChild(encapsulatedTimeStampNode);

            // Attaches validation data to every RefsOnlyTimeStamp, the new one included.
            this.AddArchiveReferencesForRefsOnlyTimeStamps(xmlImza);
        }

        /// <summary>
        /// <code>xmlImza</code> parametresindeki imzaya arşiv zaman damgası ekler.
        /// </summary>
        ///
        /// <param name="xmlImza"></param>
        /// <param name="zdp"></param>
        public void ArsivZamanDamgasiEkle(XmlImza xmlImza, ZamanDamgasiParametreleri zdp)
        {
            // The archive input is four canonical blocks written in a fixed order: referenced
            // data, the ds signature elements, the unsigned signature properties, and the other
            // ds:Object elements. Changing this order changes the bytes that are time-stamped.
            MemoryStream ms = new MemoryStream();

            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlImza.XmlElement.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            // All four blocks are computed before the new ArchiveTimeStamp exists, so the third
            // block covers earlier archive stamps but never the one being created.
            byte[] firstReferenceBytes = this.GetArchiveTimeStampReferenceBytes(xmlImza, nsMgr);
            byte[] secondReferenceBytes = this.GetArchiveTimeStampXMLDSIGBytes(xmlImza, nsMgr);
            byte[] thirdReferenceBytes = this.GetArchiveTimeStampUnsignedSignaturaPropertiesBytes(xmlImza, nsMgr);
            byte[] fourthReferenceBytes = this.GetArchiveTimeStampOtherObjectBytes(xmlImza, nsMgr);

            ms.Write(firstReferenceBytes, 0, firstReferenceBytes.Length);
            ms.Write(secondReferenceBytes, 0, secondReferenceBytes.Length);
            ms.Write(thirdReferenceBytes, 0, thirdReferenceBytes.Length);
            ms.Write(fourthReferenceBytes, 0, fourthReferenceBytes.Length);

            // The concatenated buffer is sent in one request; a failed result throws below and
            // nothing is added.
            ZamanDamgasiSonucu tst = ZamanDamgaci.ZamanDamgasiEkle(ms.ToArray(), zdp);

            if (tst.Sonuc.GecerlilikTipi != GecerlilikTipi.GECERLI)
            {
                throw new Exception(tst.Sonuc.Aciklama);
            }

            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            //add the ArchiveTimeStamp element; a new one on each call, so every token sits in its own
            XmlElement archiveTimeStampNode = AracKutusu.AppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                 "ArchiveTimeStamp", "http://uri.etsi.org/01903/v1.4.1#");

            //append canon mehtod element.
            XmlElement canonMethodElement = AracKutusu.SelectOrAppendElement(archiveTimeStampNode, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
            XmlAttribute algUriAttribute = canonMethodElement.OwnerDocument.CreateAttribute("Algorithm");
            // The declared algorithm is inclusive C14N without comments, which is what
            // XmlDsigC14NTransform applies by default.
            algUriAttribute.Value = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            canonMethodElement.Attributes.Append(algUriAttribute);

            //create encapsulated timestamp element and append
            XmlNode encapsulatedTimeStampNode = xmlImza.XmlElement.OwnerDocument.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
            // The token element follows CanonicalizationMethod inside the new ArchiveTimeStamp.
            encapsulatedTimeStampNode.InnerText = Convert.ToBase64String(tst.ZamanDamgasi.Veri);

            archiveTimeStampNode.AppendChild(encapsulatedTimeStampNode);

            // Selects, among all archive stamps, the one with the latest token time and attaches
            // validation data to that one only.
            this.AddArchiveReferencesForTheLastArchiveTimeStamp(xmlImza);
        }

        #endregion

        #region | ArchiveTimeStampReference |

        /// <summary>
        ///  Fourth reference is all ds:Object elements which don't have any xades:QualifyingProperties.
        /// </summary>
        ///
        /// <param name="xmlImza"></param>
        /// <param name="nsMgr"></param>
        /// <returns></returns>
        private byte[] GetArchiveTimeStampOtherObjectBytes(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            //fourth reference
            //Tüm xades:QualifyingProperties olmayan ds:Object’ler
            string ds2 = "./ds:Object[not(xades:QualifyingProperties)]/descendant-or-self::node()"
                            + "|./ds:Object[not(xades:QualifyingProperties)]//@*";

            // Selects every ds:Object child without QualifyingProperties, with descendants and
            // attributes, in document order.
            XmlNodeList nodeList2 = xmlImza.XmlElement.SelectNodes(ds2, nsMgr);
            if (nodeList2 != null && nodeList2.Count > 0)
            {
                XmlDsigC14NTransform canon = new XmlDsigC14NTransform();
                canon.LoadInput(nodeList2);

                return ((MemoryStream)canon.GetOutput(typeof(System.IO.Stream))).ToArray();
            }

            // When no other Object exists the fourth block is empty, and the archive input simply
            // ends after the third block.
            return new byte[0];
        }

        /// <summary>
        /// Canonicalization of UnsignedSignatureProperties element and its child nodes, earlier
        /// ArchiveTimeStamp elements included; the new ArchiveTimeStamp is added only afterwards.
        /// </summary>
        ///
        /// <param name="xmlImza"></param>
        /// <param name="nsMgr"></param>
        /// <returns></returns>
        private byte[] GetArchiveTimeStampUnsignedSignaturaPropertiesBytes(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            //third reference
            //Tüm xades:UnsignedSignatureProperties elemanlarının ve çocuklarının kanonikleştirilmiş bayt dizisi.
            //(Ancak Object/QualifyingProperties/ UnsignedSignatureProperties/ ArchiveTimeStamp-XAdES-A ile ilgili tüm elemanlar hariç tutulur).

            //xmlns ataları öz nitelik olarak ekleniyor.
            XmlNode optimizedXmlElement = null;
            // Same optional copy into a separate document as in ImzaVeReferansZamanDamgasiEkle, so
            // canonical output is taken from the copy when MinimizeLargeXMLFiles is on.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles)
            {
                optimizedXmlElement = xmlImza.XmlElement;
            }
            else
            {
                //  Bu döngünün içinde ds:Signature bulunamıyor olabilir. Bu durumda namespace ile beraber hesaplama yapmak gerekiyor.
                XmlDocument optimizedDocument = new XmlDocument();
                optimizedDocument.RemoveAll();
                // The copy keeps the signature's descendants, so the unsigned properties read
                // below are those present at call time.
                optimizedXmlElement = optimizedDocument.ImportNode(xmlImza.XmlElement, true);
                foreach (XmlAttribute innerAttribute in xmlImza.XmlElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (innerAttribute.Name.StartsWith("xmlns") && innerAttribute.Name != (optimizedXmlElement.Prefix.Length == 0 ? "xmlns" : "xmlns:" + optimizedXmlElement.Prefix))
                    {
                        XmlAttribute cloneNodeAttribute = optimizedDocument.CreateAttribute(innerAttribute.Name);
                        cloneNodeAttribute.Value = innerAttribute.Value;
                        optimizedXmlElement.Attributes.Append(cloneNodeAttribute);
                    }
                }
                optimizedDocument.AppendChild(optimizedXmlElement);
            }

            // The path starts empty and every addition begins with "|", and Substring(1) below
            // drops the first bar. Example: "|a|b" becomes "a|b".
            string unsignedSignedPropertiesPath = "";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp//@*";
            unsignedSignedPropertiesPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/descendant-or-self::node()"
                            + "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData//@*";

            // Children of UnsignedSignatureProperties not named in the union are left out of the
            // third block, and the canonical bytes follow document order, not the order in the
            // string.
            XmlNodeList thirdReferenceNodeList = optimizedXmlElement.SelectNodes(unsignedSignedPropertiesPath.Substring(1), nsMgr);
            XmlDsigC14NTransform transform3 = new XmlDsigC14NTransform();
            transform3.LoadInput(thirdReferenceNodeList);

            return ((MemoryStream)transform3.GetOutput(typeof(System.IO.Stream))).ToArray();
        }

        private byte[] GetArchiveTimeStampXMLDSIGBytes(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            //second reference
            //ds:Signature elemanının ds:SignedInfo, ds:SignatureValue, ds:KeyInfo child elemanlarının
            //kanonikleştirilmiş bayt dizisi.
            XmlNode optimizedXmlElement = null;
            // Same optional copy as for the third block, so both blocks see the same namespace
            // context.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles)
            {
                optimizedXmlElement = xmlImza.XmlElement;
            }
            else
            {
                //  Bu döngünün içinde ds:Signature bulunamıyor olabilir. Bu durumda namespace ile beraber hesaplama yapmak gerekiyor.
                XmlDocument optimizedDocument = new XmlDocument();
                optimizedDocument.RemoveAll();
                optimizedXmlElement = optimizedDocument.ImportNode(xmlImza.XmlElement, true);
                foreach (XmlAttribute innerAttribute in xmlImza.XmlElement.OwnerDocument.DocumentElement.Attributes)
                {
                    if (innerAttribute.Name.StartsWith("xmlns") && innerAttribute.Name != (optimizedXmlElement.Prefix.Length == 0 ? "xmlns" : "xmlns:" + optimizedXmlElement.Prefix))
                    {
                        XmlAttribute cloneNodeAttribute = optimizedDocument.CreateAttribute(innerAttribute.Name);
                        cloneNodeAttribute.Value = innerAttribute.Value;
                        optimizedXmlElement.Attributes.Append(cloneNodeAttribute);
                    }
                }
                optimizedDocument.AppendChild(optimizedXmlElement);
            }

            // SignedInfo, SignatureValue and KeyInfo with their attributes, in document order; an
            // absent KeyInfo adds nothing.
            string ds = "./ds:SignedInfo/descendant-or-self::node()"
                        + "|./ds:SignedInfo//@*"
                        + "|./ds:SignatureValue/descendant-or-self::node()"
                        + "|./ds:SignatureValue//@*"
                        + "|./ds:KeyInfo/descendant-or-self::node()"
                        + "|./ds:KeyInfo//@*";

            // The selection runs on the copy when MinimizeLargeXMLFiles is on, so the inherited
            // xmlns declarations appear in the output.
            XmlNodeList secondReferenceNodeList = optimizedXmlElement.SelectNodes(ds, nsMgr);

            XmlDsigC14NTransform transform2 = new XmlDsigC14NTransform();
            transform2.LoadInput(secondReferenceNodeList);
            return ((MemoryStream)transform2.GetOutput(typeof(System.IO.Stream))).ToArray();
        }

        private byte[] GetArchiveTimeStampReferenceBytes(XmlImza xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlDsigC14NTransform refTransform = new XmlDsigC14NTransform();
            // Every ds:Reference in SignedInfo is resolved and canonicalized separately, and the
            // outputs are concatenated in Reference order.
            XmlNodeList nodeList = xmlImza.XmlElement.SelectNodes("./ds:SignedInfo/ds:Reference", nsMgr);
            MemoryStream firstReference = new MemoryStream();

            foreach (XmlNode node in nodeList)
            {
                string xPath = "";
                // Each Reference element is also queried for its own Transforms, so the element is
                // kept next to the resolved target.
                XmlElement element = (XmlElement)node;
                string uriValue = "";
                // An empty URI stands for the whole document. Otherwise only same-document
                // references of the form "#id" are resolved. The URI attribute must be present, or
                // indexing it throws.
                string uri = element.Attributes["URI"].Value;
                {
                    // Example: URI="#obj-1" gives uriValue "obj-1"; URI="" gives an empty value
                    // and selects the document element.
                    uriValue = uri.Length > 0 ? uri.Substring(1) : "";
                    // The XPath searches the whole owner document, not just this signature, for an
                    // element whose Id, id or ID attribute equals the value.
                    xPath += "//*[@Id='" + uriValue + "']|//*[@id='" + uriValue + "']|//*[@ID='" + uriValue + "']";
                    // SelectSingleNode returns the first match in document order, so duplicate ids
                    // resolve to the earliest element.
                    XmlNode node2 = uriValue.Length > 0 ? xmlImza.XmlElement.OwnerDocument.SelectSingleNode(xPath, nsMgr) : xmlImza.XmlElement.OwnerDocument.DocumentElement;

                    // The referenced element is canonicalized as the root of a separate document.
                    // The document element's xmlns declarations are copied onto it so that
                    // prefixes declared only on the outer root still resolve and appear in the
                    // canonical form; the node binds its own prefix itself.
                    XmlDocument optimizedDocument = new XmlDocument();
                    optimizedDocument.RemoveAll();
                    // Importing makes a deep copy, so removing the signature below never touches
                    // the original document.
                    XmlNode optimizedNode = optimizedDocument.ImportNode(node2, true);
                    foreach (XmlAttribute innerAttribute in xmlImza.XmlElement.OwnerDocument.DocumentElement.Attributes)
                    {
                        // The declaration matching the node's own prefix is skipped because the
                        // node already binds it.
                        if (innerAttribute.Name.StartsWith("xmlns") && innerAttribute.Name != (optimizedNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + optimizedNode.Prefix))
                        {
                            XmlAttribute cloneNodeAttribute = optimizedDocument.CreateAttribute(innerAttribute.Name);
                            cloneNodeAttribute.Value = innerAttribute.Value;
                            optimizedNode.Attributes.Append(cloneNodeAttribute);
                        }
                    }
                    optimizedDocument.AppendChild(optimizedNode);

                    // Referansta enveloped-signature dönüşümü varsa imza elemanı çıkarılıyor.
                    if (element.SelectSingleNode("./ds:Transforms/ds:Transform[@Algorithm='http://www.w3.org/2000/09/xmldsig#enveloped-signature']", nsMgr) != null)
                    {
                        // The signature is found in the copy by this signature's Id attribute, so
                        // the removal applies only when the ds:Signature element carries that Id.
                        XmlNode sigNode = optimizedDocument.SelectSingleNode("//ds:Signature[@Id='" + xmlImza.XmlElement.GetAttribute("Id") + "']", nsMgr);
                        if (sigNode != null)
                        {
                            sigNode.ParentNode.RemoveChild(sigNode);
                        }
                    }
                    // Loading the whole copy makes the referenced element the document root of the
                    // canonical output.
                    refTransform.LoadInput(optimizedDocument);
                    MemoryStream o = (MemoryStream)refTransform.GetOutput(typeof(System.IO.Stream));
                    // Each canonical output is appended directly after the previous one, with no
                    // separator.
                    firstReference.Write(o.ToArray(), 0, (int)o.Length);
                }
            }

            // An empty SignedInfo without Reference elements yields an empty first block.
            return firstReference.ToArray();
        }

        #endregion

        #region | values-references |

        /// <summary>
        /// Collects validation material for signingCertificate as of signingTime into the three
        /// caller-owned lists, only ever appending to them. Certificates come first from the root
        /// chain, then from OCSP responders met on the way; CRLs and OCSP responses come from the
        /// revocation lookups. If a non-root certificate ends up with neither an OCSP response nor
        /// a CRL, it throws with that certificate's subject name.
        /// </summary>
        public void fillValues(Sertifika signingCertificate, DateTime signingTime, List<CertificateInfo> certificateValues, List<CertificateListLite> crlValues, List<OCSPResponse> ocspValues)
        {
            // The signing certificate is added first so that the loop also fetches its own
            // revocation data; it is removed again at the end.
            certificateValues.Add(signingCertificate.CertificateInfo);

            // The chain RootStore returns for the certificate is appended after it and walked by
            // the loop.
            certificateValues.AddRange(RootStore.GetRootCertChain(signingCertificate.CertificateInfo));

            CertificateInfo certInfo = null, ocspSignerCert = null;
            OCSPResponse ocspResponse = null;
            BasicOCSPResponse basicOCSPResponse = null;
            CertificateListLite crl = null;

            // An index loop over a list that grows while it runs: OCSP signer certificates and
            // their chains added below are visited in later iterations, so their revocation data
            // is collected too.
            for (int i = 0; i < certificateValues.Count; i++)
            {
                certInfo = certificateValues[i];

                // Root certificates get no revocation lookup.
                if (certInfo.IsRoot)
                {
                    continue;
                }

                //bakılan sertifika root değil ise

                if (ApiAyarlari.VarsayilanAyarlar.IptalKontrolYontemi != IptalKontrolYontemi.Sil)
                {
                    // With the Sil setting no OCSP lookup is made here.
                    ocspResponse = this.getNonBasicOcspResponse(certInfo); //seri numarasına uygun ocsp yanıtı getiriliyor.
                }

                // Without an OCSP response, a CRL valid at signingTime is required, except for
                // certificates that are themselves OCSP signing certificates.
                if (ocspResponse == null) //ocsp bilgisine ulasılamadıysa
                {
                    // An OCSP signing certificate without an OCSP response gets neither a CRL nor
                    // an exception here.
                    if (!certInfo.IsOCSPSigningCertificate) //ocsp imzalama sertifikası değilse
                    {
                        crl = this.getCrl(certInfo, signingTime);

                        if (crl == null)
                        {
                            throw new Exception("'" + certInfo.SubjectX500Name + "' sertifikası için hiç bir iptal bilgisine ulaşılamadı!");
                        }

                        this.addCrl(crlValues, crl);
                    }
                }
                else
                {
                    // The response is kept and its signer certificate added through
                    // addCertificate, so the loop later visits that signer too.
                    ocspValues.Add(ocspResponse);
                    basicOCSPResponse = this.getBasicOcspResponseFromOcspResponse(ocspResponse);

                    // The signer certificate is taken from the basic response derived from the
                    // full OCSP response.
                    ocspSignerCert = this.getOcspSignerCertificate(basicOCSPResponse);
                    this.addCertificate(certificateValues, ocspSignerCert);

                    // Example: a signer marked for OCSP signing that carries the no-check flag
                    // needs no CRL; any other signer gets a CRL at the response's ProducedAt time,
                    // and a missing CRL throws.
                    if (!ocspSignerCert.IsOCSPSigningCertificate || !ocspSignerCert.OcspNoCheck)
                    {
                        // The CRL time is the response's production time, not signingTime, since
                        // the signer's status matters when it answered.
                        crl = this.getCrl(ocspSignerCert, basicOCSPResponse.TbsResponseData.ProducedAt.Value);

                        if (crl == null)
                        {
                            throw new Exception("'" + ocspSignerCert.SubjectX500Name + "' sertifikası için hiç bir iptal bilgisine ulaşılamadı!");
                        }

                        this.addCrl(crlValues, crl);
                    }

                    // The responder's root chain is added through addCertificate as well, so those
                    // certificates also pass through the loop.
                    foreach (CertificateInfo rootCertificateInfo in RootStore.GetRootCertChain(ocspSignerCert))
                    {
                        this.addCertificate(certificateValues, rootCertificateInfo);
                    }
                }
            }

            // Removes the signing certificate again, so callers receive its chain and revocation
            // sources but not the certificate itself.
            certificateValues.Remove(signingCertificate.CertificateInfo);
        }

        private void SertifikaReferanslariniEkle(XmlImza xmlImza, List<CertificateInfo> certificateValues)
        {
            // Every reference written here uses SHA-256, named by its xmlenc URI.
            string digestAlg = "http://www.w3.org/2001/04/xmlenc#sha256";

            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // The nested calls select or create each level down to
            // CompleteCertificateRefs/CertRefs, so repeated calls keep appending Cert entries to
            // the same CertRefs.
            XmlElement certificateRefs = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"), "CompleteCertificateRefs", "http://uri.etsi.org/01903/v1.3.2#"), "CertRefs", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (CertificateInfo certInfo in certificateValues)
            {
                // One Cert per certificate, in list order: CertDigest with DigestMethod and
                // DigestValue, then IssuerSerial.
                XmlElement certEle = AracKutusu.AppendElement(certificateRefs, "Cert", "http://uri.etsi.org/01903/v1.3.2#");
                XmlElement certDigEle = AracKutusu.AppendElement(certEle, "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
                XmlElement digestMethodEle = AracKutusu.AppendElement(certDigEle, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                XmlAttribute desAttrEle = digestMethodEle.OwnerDocument.CreateAttribute("Algorithm");
                desAttrEle.Value = digestAlg;
                digestMethodEle.Attributes.Append(desAttrEle);
                // The digest covers RawData, the same bytes AddArchiveReferencesForTimeStamp
                // hashes when matching references.
                AracKutusu.AppendElement(certDigEle, "DigestValue", "http://www.w3.org/2000/09/xmldsig#").InnerText = this.getCertDigest(digestAlg, certInfo.RawData);
                XmlElement issuerSerialEle = AracKutusu.AppendElement(certEle, "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
                AracKutusu.AppendElement(issuerSerialEle, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#").InnerText = certInfo.IssuerX500Name;
                // SerialNumber is hex text possibly with spaces, turned into decimal. Example: "01
                // 0A" becomes "010A", read in base 16 as 266, written as "266".
                AracKutusu.AppendElement(issuerSerialEle, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#").InnerText = new BigInteger(certInfo.SerialNumber.Replace(" ", ""), 16).ToString(10);
            }
        }

        #endregion

        #region | Helper |

        /// <summary>
        /// Returns the Base64 text of the digest, the same form DigestValue elements hold, so the
        /// two can be compared as strings.
        /// </summary>
        private string getCertDigest(string digestMethod, byte[] certRawData)
        {
            HashAlgorithm digestor = this.createDigestor(digestMethod);
            return Convert.ToBase64String(digestor.ComputeHash(certRawData));
        }

        /// <summary>
        /// CryptoConfig.CreateFromName resolves the algorithm name or URI and returns null for a
        /// name it does not know.
        /// </summary>
        private HashAlgorithm createDigestor(string digestMethod)
        {
            return (HashAlgorithm)CryptoConfig.CreateFromName(digestMethod);
        }

        /// <summary>
        /// Builds a comma-separated distinguished name string from a Name, with short attribute
        /// names from RdnParser.
        /// </summary>
        private static string toX500Name(Name name)
        {
            StringBuilder result = new StringBuilder();
            RdnParser rdnParser = null;
            string oid = null;
            string val = null;

            // RDNs are emitted from last to first. Example: a Name holding C=TR, O=Org and CN=User
            // in that order gives "CN=User,O=Org,C=TR".
            for (int i = name.Count - 1; i >= 0; i--)
            {
                rdnParser = new RdnParser(name[i]);
                for (int j = 0; j < name[i].Count; j++)
                {
                    oid = name[i][j].AttributeType.Value;
                    val = rdnParser.GetString(oid);
                    // Each attribute of a multi-valued RDN becomes its own comma-separated pair,
                    // all values read through the same RdnParser.
                    result.AppendFormat("{0}={1},", RdnParser.GetShortDNString(oid), val);
                }
            }
            // TrimEnd drops the trailing comma; an empty Name gives an empty string.
            return result.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Returns the first direct ds:Object child of the signature that contains
        /// xades:QualifyingProperties, or null when there is none.
        /// </summary>
        private XmlElement findObjectNode(XmlElement signatureNode)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(signatureNode.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            // The predicate keeps Objects without QualifyingProperties from being chosen, so
            // values and stamps never land in an unrelated Object.
            string objectPath = "./ds:Object[xades:QualifyingProperties]";
            return (XmlElement)signatureNode.SelectSingleNode(objectPath, nsMgr);
        }

        #endregion

        #endregion

    }
}
