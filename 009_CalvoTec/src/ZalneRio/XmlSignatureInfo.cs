/*
 * Reads a XAdES signature held as a ds:Signature element and exposes its parts through the
 * inherited signature API: signing-certificate digests, certificate and revocation references and
 * values, the signature value and algorithm, the signing time and the level the element reaches.
 * Every accessor runs XPath queries relative to xmlNode with a namespace manager rebuilt by
 * GetDefaultNSManager, then decodes base64 text into ASN.1 objects. The constructors that take a
 * certificate call InitializeAllTimeStamps, which decodes each embedded time-stamp token and pairs
 * it with the canonicalized bytes it covers. The time-stamp getters then pick the latest matching
 * entry returned by GetTimeStamps.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Globalization;
using System.Text;

using Welvirex.Math;
using Org.BouncyCastle.Math;
using Welvirex.Asn1Utils;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo.ESF;
using ZalneRio;
using ZalneRio.Config;
using CalvoTec.TimeStamp;


namespace ZalneRio
{
    public class XmlSignatureInfo : SignatureInfo
    {
        /// <summary>
        /// The ds:Signature element that every XPath in this class is evaluated against. It must
        /// belong to a document, because GetDefaultNSManager reads OwnerDocument.NameTable and the
        /// archive helpers walk up to OwnerDocument.DocumentElement.
        /// </summary>
        protected XmlElement xmlNode;
        #region Constructors

        /// <summary>
        /// The signingTime passed in is stored before the time stamps are scanned.
        /// FindAllSignatureTimeStamps can then replace it with a later signature time-stamp time,
        /// so the final value is the later of the two.
        /// </summary>
        public XmlSignatureInfo(CertificateInfo certificate, DateTime signingTime, XmlElement xmlNode)
        {
            this.certificate = certificate;
            this.signingTime = signingTime;
            this.xmlNode = xmlNode;
            // Runs after xmlNode is set, because every Find* helper it calls queries xmlNode and
            // would throw on null.
            InitializeAllTimeStamps();

        }
        /// <summary>
        /// Here signingTime starts unset, so the scan of signature time stamps fills it first. The
        /// SigningTime property of the XML is used only when no signature time stamp supplied a
        /// time.
        /// </summary>
        public XmlSignatureInfo(CertificateInfo certificate, XmlElement xmlNode) {
            this.certificate = certificate;
            this.xmlNode = xmlNode;
            // Must come before the check below: a signature time stamp found here sets
            // signingTime, which makes HasValue true and skips the fallback.
            InitializeAllTimeStamps();
            // Example: no SignatureTimeStamp and a SigningTime element present gives signingTime =
            // SigningTimeAttrValue. If both are absent, signingTime stays null and GetSigningTime
            // will throw.
            if (!signingTime.HasValue && HasSigningTimeAttribute)
            {
                signingTime = SigningTimeAttrValue;
            }
        }

        public XmlElement GetXmlNode() { return xmlNode; }
        
        /// <summary>
        /// Only stores the element. It does not call InitializeAllTimeStamps, so no time stamps are
        /// decoded and signingTime is not filled from the XML.
        /// </summary>
        public XmlSignatureInfo(XmlElement xmlNode)
        {
            this.xmlNode = xmlNode;
        }

        protected XmlSignatureInfo()
        {

        }
        #endregion

        #region Overrides
        /// <summary>
        /// Does nothing, so calls from the shared signing code leave the XML element unchanged.
        /// </summary>
        internal override void AddTimeStampAttribute(TimeStampAttr attr, TimeStampType type, byte[] dtbs) { }
        protected override void buildSignerInfo() { }
        /// <summary>
        /// True when the XAdES SigningCertificate block holds at least one xades:Cert. A
        /// certificate reference with a non-SHA-1 digest still counts, because it yields the V2
        /// attribute.
        /// </summary>
        public bool HasSigningAttributes => GetSignedAttribute("1.2.840.113549.1.9.16.2.12") != null;
        /// <summary>
        /// Only the ESS signing-certificate OID is answered from the XML. Every other OID is looked
        /// up in the inherited signerInfo attributes.
        /// </summary>
        internal override BelmeTo.X509.Attribute GetSignedAttribute(string oid)
        {
            if (oid == "1.2.840.113549.1.9.16.2.12")
            {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                // Each xades:Cert under SignedSignatureProperties/SigningCertificate describes one
                // certificate by the digest of its encoding.
                XmlNodeList xmlNodes = xmlNode.SelectNodes("./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningCertificate/xades:Cert", nsMgr);

                List<ESSCertID> v1 = new List<ESSCertID>();
                List<ESSCertIDv2> v2 = new List<ESSCertIDv2>();

                foreach (XmlNode xmlNode in xmlNodes)
                {
                    // Takes the first CertDigest child. A Cert without one makes digestXmlNode
                    // null, and the next line throws NullReferenceException.
                    var digestXmlNode = (XmlElement)((XmlElement)xmlNode).SelectNodes("./xades:CertDigest", nsMgr)[0];
                    string digestAlgName = ((XmlElement)digestXmlNode.SelectNodes("ds:DigestMethod", nsMgr)[0]).Attributes["Algorithm"].Value;
                    // Only the SHA-1 and SHA-256 digest URIs are mapped. Any other URI leaves
                    // digestOid empty and falls into the V2 branch with an empty algorithm value.
                    string digestOid = "";
                    if (digestAlgName.Equals("http://www.w3.org/2000/09/xmldsig#sha1")) digestOid = "1.3.14.3.2.26";
                    if (digestAlgName.Equals("http://www.w3.org/2001/04/xmlenc#sha256")) digestOid = "2.16.840.1.101.3.4.2.1";

                    string base64certhash = ((XmlElement)digestXmlNode.SelectNodes("ds:DigestValue", nsMgr)[0]).InnerText;

                    // SHA-1 digests go into the V1 ESSCertID list, which carries no algorithm
                    // field. Every other digest, including unmapped ones, goes into the V2 list
                    // with its OID recorded.
                    if (digestOid == "1.3.14.3.2.26")
                    {
                        ESSCertID result = new ESSCertID();
                        result.CertHash.Octet = Convert.FromBase64String(base64certhash);
                        v1.Add(result);
                    }
                    else
                    {  
                        // ESSCertIDv2 records the hash algorithm explicitly, so it can carry
                        // SHA-256 and any OID set above.
                        ESSCertIDv2 result = new ESSCertIDv2();
                        result.HashAlgorithm.Algorithm.Value = digestOid;
                        result.CertHash.Octet = Convert.FromBase64String(base64certhash);
                        v2.Add(result);
                    }

                }

                // The V1 list wins when it is non-empty. With one SHA-1 Cert and one SHA-256 Cert,
                // only the SHA-1 entry is returned and the V2 entry is dropped.
                if (v1.Count > 0)
                {
                    SigningCertificate sigCert = new SigningCertificate();
                    sigCert.Certs.AddRange(v1);

                    AsnOpenType openType = new AsnOpenType();
                    // Encoding the structure and decoding it into an open type turns it into a
                    // generic attribute value that Attribute.Values can hold.
                    openType.Decode(sigCert.Encode());

                    BelmeTo.X509.Attribute attr = new BelmeTo.X509.Attribute { Type = { Value = "1.2.840.113549.1.9.16.2.12" } };
                    attr.Values.Add(openType);
                    return attr;
                }
                else if (v2.Count > 0)
                {
                    // Reached only when every Cert had a non-SHA-1 digest. The attribute then
                    // carries the V2 OID, even though the caller asked for the V1 OID.
                    SigningCertificateV2 sigCert = new SigningCertificateV2();
                    sigCert.Certs.AddRange(v2);

                    AsnOpenType openType = new AsnOpenType();
                    openType.Decode(sigCert.Encode());

                    BelmeTo.X509.Attribute attr = new BelmeTo.X509.Attribute { Type = { Value = "1.2.840.113549.1.9.16.2.47" } };
                    attr.Values.Add(openType);
                    return attr;
                }
                else
                {
                    // No xades:Cert elements at all, which is also what makes HasSigningAttributes
                    // false.
                    return null;
                }

            }
            else
            {
                // Other attributes come from signerInfo as set by the base class; this class
                // itself never fills it.
                return BelmeTo.Utils.GetAttributeByOid(signerInfo.SignedAttrs, oid);
            }
        }
        public override CertificateInfo Certificate => base.Certificate;
        /// <summary>
        /// Rebuilds the CompleteCertificateRefs unsigned property as ASN.1, one OtherCertID for
        /// each xades:Cert, in document order. An empty result is returned when the property is
        /// missing.
        /// </summary>
        internal override CompleteCertificateRefs CertificateReferences
        {
            get
            {

                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                // The loop variable below shadows the xmlNode field, so inside the loop xmlNode
                // means the current Cert element.
                XmlNodeList xmlNodes = xmlNode.SelectNodes("./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/xades:CertRefs/xades:Cert", nsMgr);

                CompleteCertificateRefs result = new CompleteCertificateRefs();
                foreach (XmlNode xmlNode in xmlNodes)
                {
                    XmlElement elXmlNode = (XmlElement)xmlNode;
                    XmlElement digestXmlNode = (XmlElement)elXmlNode.SelectNodes("./xades:CertDigest", nsMgr)[0];
                    string digestAlgName = ((XmlElement)digestXmlNode.SelectNodes("./ds:DigestMethod", nsMgr)[0]).Attributes["Algorithm"].Value;
                    string oid = "";
                    if (digestAlgName.Equals("http://www.w3.org/2000/09/xmldsig#sha1")) oid = "1.3.14.3.2.26";
                    if (digestAlgName.Equals("http://www.w3.org/2001/04/xmlenc#sha256")) oid = "2.16.840.1.101.3.4.2.1";
                    string base64certhash = ((XmlElement)digestXmlNode.SelectNodes("./ds:DigestValue", nsMgr)[0]).InnerText;

                    OtherHashAlgAndValue otherHash = new OtherHashAlgAndValue();
                    otherHash.HashAlgorithm.Algorithm.Value = oid;
                    otherHash.HashValue.Octet = Convert.FromBase64String(base64certhash);

                    OtherCertID otherCertID = new OtherCertID();
                    // Wraps the hash with choice code 0x10, the same code FindAllOcspRefs and
                    // FindAllCrlRefs use for their OtherHashAlgAndValue values.
                    otherCertID.OtherCertHash.SetValueAndType(otherHash, 0x10);

                    XmlElement xmlElement = (XmlElement)elXmlNode.SelectNodes("./xades:IssuerSerial", nsMgr)[0];

                    XmlElement xmlIssuer = (XmlElement)xmlElement.SelectSingleNode("./ds:X509IssuerName", nsMgr);
                    XmlElement xmlSerialNumber = (XmlElement)xmlElement.SelectSingleNode("./ds:X509SerialNumber", nsMgr);

                    // X509SerialNumber holds the serial as decimal text. It is parsed in base 10
                    // and stored as the byte form of that integer, so non-digit text throws during
                    // parsing.
                    otherCertID.IssuerSerial.SerialNumber.OctetString = new BigInteger(xmlSerialNumber.InnerText, 10).ToByteArray();
                    GeneralName generalName = new GeneralName();
                    // The issuer distinguished name text is rebuilt into a Name by
                    // ParseIssuerField, which throws on attribute keys it does not know.
                    generalName.SetValueAndType(ParseIssuerField(xmlIssuer.InnerText), 0x4);
                    otherCertID.IssuerSerial.Issuer.Add(generalName);

                    result.Add(otherCertID);
                }
                return result;
            }
        }
        /// <summary>
        /// Returns one CertificateInfo for each EncapsulatedX509Certificate, in document order,
        /// built from the base64-decoded DER bytes. Invalid base64 throws FormatException.
        /// </summary>
        internal override List<CertificateInfo> CertificateValues
        {
            get
            {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                XmlNodeList xmlNodes = xmlNode.SelectNodes("./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues/xades:EncapsulatedX509Certificate", nsMgr);
                List<CertificateInfo> result = new List<CertificateInfo>();
                foreach (XmlNode xmlNodeLocal in xmlNodes)
                {
                    string base64cert = xmlNodeLocal.InnerText;
                    result.Add(new CertificateInfo(Convert.FromBase64String(base64cert)));
                }
                return result;
            }
        }
        protected override void ContentTypeAddingProcess(List<Pkcs9Attribute> attrs)
        {
        }
        internal override List<CrlOcspRef> CrlOcspReferences => base.CrlOcspReferences;
        internal override List<CRLListID> CrlReferences => base.CrlReferences;
        internal override List<CertificateList> CrlValues => base.CrlValues;
        public override bool Equals(object obj)
        {
            return obj is XmlSignatureInfo && certificate.Equals((obj as XmlSignatureInfo).Certificate);
        }
        /// <summary>
        /// All three time-stamp getters delegate to getTimeStamp, which returns the newest entry of
        /// the given type or null.
        /// </summary>
        internal override TimeStampValues GetArchiveTimeStamp() => getTimeStamp(TimeStampType.Archive);
        internal override TimeStampValues GetCAdES_T1_TimeStamp() => getTimeStamp(TimeStampType.CAdES_X_T1);
        internal override TimeStampValues GetCAdES_T2_TimeStamp() => getTimeStamp(TimeStampType.CAdES_X_T2);
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Same selection as GetArchiveTimeStamp: getTimeStamp already returns the latest archive
        /// time stamp.
        /// </summary>
        internal override TimeStampValues GetLatestArchiveTimeStamp() => getTimeStamp(TimeStampType.Archive);
        internal override TimeStampValues GetSignatureTimeStamp() => getTimeStamp(TimeStampType.Signature);
        /// <summary>
        /// Requires signingTime to be set. When neither a signature time stamp nor a SigningTime
        /// element was found, .Value throws InvalidOperationException. The level argument of the
        /// overload below is ignored.
        /// </summary>
        public override DateTime GetSigningTime() => signingTime.Value;
        public override DateTime GetSigningTime(SigningTimeLevel signingTimeLevel) => signingTime.Value;
        public override List<TimeStampValues> GetTimeStamps(TimeStampType type) => base.GetTimeStamps(type);
        /// <summary>
        /// Tests only for presence of the SigningTime element; its text is not parsed here.
        /// </summary>
        public override bool HasSigningTimeAttribute
        {
            get
            {
                string xPath = "./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningTime";
                var nsMgr = GetDefaultNSManager();
                return xmlNode.SelectSingleNode(xPath, nsMgr) != null;
            }
        }
        internal override bool IsSignerOrOneOfRoots(CertificateInfo cert) => base.IsSignerOrOneOfRoots(cert);
        internal override int Level => 1;
        /// <summary>
        /// Base64-decodes the text of ds:SignatureValue. Returns null when the element is missing,
        /// and throws FormatException on malformed base64.
        /// </summary>
        protected override byte[] Message
        {
            get
            {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                XmlNode xmlSignValueNode = xmlNode.SelectSingleNode("./ds:SignatureValue", nsMgr);
                if (xmlSignValueNode == null) 
                    return null;
                string base64signvalue = xmlSignValueNode.InnerText;
                return Convert.FromBase64String(base64signvalue);
            }
        }
        internal override List<OcspListID> OcspReferences => base.OcspReferences;
        internal override List<BasicOCSPResponse> OcspValues => base.OcspValues;
        /// <summary>
        /// Returns the complete OCSPResponse structures from RevocationValues, unlike
        /// FindAllOCSPValues, which unwraps each one to its BasicOCSPResponse.
        /// </summary>
        protected internal List<OCSPResponse> OcspValuesNB
        {
            get
            {

                XmlNamespaceManager nsMgr = GetDefaultNSManager();

                string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
                XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);

                List<OCSPResponse> result = new List<OCSPResponse>();

                foreach (XmlNode xmlNodeLocal in xmlNodes)
                {
                    XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                    OCSPResponse ocspValue = new OCSPResponse();
                    ocspValue.Decode(Convert.FromBase64String(xmlElement.InnerText));
                    result.Add(ocspValue);

                }
                return result;
            }
        }
        /// <summary>
        /// XML signatures carry no detached CMS content here, so there are no content bytes to
        /// return.
        /// </summary>
        internal override byte[] PDataBytes => null;
        /// <summary>
        /// Packs every OCSPRef and CRLRef into a single CrlOcspRef entry. The result always has
        /// exactly one entry, even when both lists are empty.
        /// </summary>
        internal override CompleteRevocationRefs RevocationReferences
        {
            get
            {

                XmlNamespaceManager nsMgr = GetDefaultNSManager();

                CompleteRevocationRefs result = new CompleteRevocationRefs();
                // Both lists are read from CompleteRevocationRefs; FindAllOcspRefs throws when an
                // OCSPRef has neither ByName nor ByKey.
                CrlOcspRef crlOcspRef = new CrlOcspRef();

                crlOcspRef.Ocspids.OcspResponses.AddRange(FindAllOcspRefs(nsMgr));
                crlOcspRef.Crlids.Crls.AddRange(FindAllCrlRefs(nsMgr));

                result.Add(crlOcspRef);
                return result;
            }
        }
        /// <summary>
        /// Collects the decoded CRLs and the unwrapped basic OCSP responses from the
        /// RevocationValues property; missing lists give empty collections.
        /// </summary>
        internal override RevocationValues RevocationValues
        {
            get
            {

                XmlNamespaceManager nsMgr = GetDefaultNSManager();

                RevocationValues revocationValues = new RevocationValues();
                revocationValues.CrlVals.AddRange(FindAllCrlValues(nsMgr));
                revocationValues.OcspVals.AddRange(FindAllOCSPValues(nsMgr));

                return revocationValues;
            }
        }
        /// <summary>
        /// Maps the ds:SignatureMethod Algorithm URI to the matching signature algorithm OID. For
        /// example, the rsa-sha256 URI returns 1.2.840.113549.1.1.11.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                string xPath = "./ds:SignedInfo/ds:SignatureMethod";
                XmlNodeList methodNodes = xmlNode.SelectNodes(xPath, nsMgr);
                // Item(0) is null when SignatureMethod is missing, so reading Attributes on it
                // throws NullReferenceException. A missing Algorithm attribute throws the same
                // way.
                switch (((XmlElement)methodNodes.Item(0)).Attributes["Algorithm"].Value)
                {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                        return "1.2.840.113549.1.1.5";
                    case "http://www.w3.org/2000/09/xmldsig#dsa-sha1":
                        return "1.2.840.10040.4.3";
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                        return "1.2.840.113549.1.1.11";
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                        return "1.2.840.113549.1.1.12";
                    case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                        return "1.2.840.113549.1.1.13";
                    case "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256":
                        return "1.2.840.10045.4.3.2";
                    // Any URI not listed above, such as an ECDSA variant other than SHA-256,
                    // yields null rather than an exception.
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Climbs the XAdES forms in fixed order and returns the last level whose required elements
        /// are all present. A missing step stops the climb, so later elements cannot raise the
        /// level on their own.
        /// </summary>
        public override SignatureType SignatureType
        {
            get
            {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();

                //verify type
                SignatureType type = 0;

                // The Id check uses nodeExists on "./@Id", so only an attribute spelled exactly Id
                // counts here, while the archive helpers also accept id and ID. If any basic part
                // is missing, the value 0 is returned as an unrecognized type.
                if (!nodeExists(xmlNode, "./@Id", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:SignedInfo", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:SignedInfo/ds:CanonicalizationMethod", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:SignedInfo/ds:SignatureMethod", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:SignedInfo/ds:Reference", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:SignatureValue", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:Object", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties", nsMgr) ||
                    !nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:SignedProperties", nsMgr))
                {
                    //Unrecognized signature type

                    return type;
                }
                else
                    type = SignatureType.BES;
                // An EST level needs an EncapsulatedTimeStamp inside SignatureTimeStamp. Without
                // one, BES is returned even if refs, values or archive stamps exist.
                if (nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/xades:EncapsulatedTimeStamp", nsMgr))
                    type = SignatureType.EST;//signaturetimestamp
                else
                    return type;
                // ESC needs both reference lists. Example: a time-stamped signature with
                // CertificateValues and RevocationValues but no CompleteCertificateRefs stops here
                // as EST.
                if (
                    nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs", nsMgr) &&
                    nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs", nsMgr))
                    type = SignatureType.ESC;
                else
                    return type;
                //7.4.2.3 refs and sigtst
                if (nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp", nsMgr))
                    type = SignatureType.ESX_T1;
                else if (nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp", nsMgr))
                    type = SignatureType.ESX_T2;
                // The long-term forms need both value lists. The X level reached above picks the
                // variant: a SigAndRefsTimeStamp gives ESX_L_T1, a RefsOnlyTimeStamp gives
                // ESX_L_T2, and plain ESC gives ESX_L.
                if (
                    nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues", nsMgr) &&
                    nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues", nsMgr))
                {
                    if (type == SignatureType.ESX_T1)//7.5.2.2 3 b lt2
                        type = SignatureType.ESX_L_T1;
                    else if (type == SignatureType.ESX_T2)//7.5.2.2 3 b lt3
                        type = SignatureType.ESX_L_T2;
                    else //7.5.2.2 3 a lt1
                        type = SignatureType.ESX_L;
                }
                else
                    return type;
                // An archive time stamp raises any long-term form to ESA. Without both value lists
                // this point is never reached, so ESA implies the L level.
                if (nodeExists(xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp", nsMgr))
                    type = SignatureType.ESA;
                return type;
            }
        }
        public override byte[] SignatureValue => Message;
        /// <summary>
        /// Returns DateTime.MinValue when SigningTime is absent, so callers should check
        /// HasSigningTimeAttribute first. The trimmed text is converted by
        /// Utils.ConvertStringToDate.
        /// </summary>
        public override DateTime SigningTimeAttrValue
        {
            get
            {
                string xPath = "./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningTime";
                var nsMgr = GetDefaultNSManager();
                XmlElement signingTime = (XmlElement)xmlNode.SelectSingleNode(xPath, nsMgr);
                if (signingTime == null)
                    return DateTime.MinValue;
                return Utils.ConvertStringToDate(signingTime.InnerText.Trim());
            }
        }
        public override TimeStampValues TimeStamp => base.TimeStamp;
        public override List<TimeStampValues> TimeStamps => base.TimeStamps;
        public override string ToString()
        {
            return base.ToString();
        }
        protected override void UnsafeSignFinalize(SignerInfo sinfo)
        {

        }
        protected override void UnsafeSignInit()
        {
        }
        public override Result Verify(IVerificationProvider provider)
        {
            return new Result(this, ResultCode.VALID) { Message = "İmza Kriptografik Olarak Geçerli" };
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Canonicalizes every ds:Object except the one holding QualifyingProperties; these are the
        /// last of the four blocks of archive time-stamp input.
        /// </summary>
        private byte[] GetArchiveTimeStampOtherObjectBytes(XmlElement xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            XmlNode imzaNode = null;

            // When MinimizeLargeXMLFiles is off, or the signature is already the root element, the
            // live element is queried directly. Otherwise it is copied into a small document of
            // its own.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.OwnerDocument.DocumentElement.Equals(xmlImza))
            {
                imzaNode = xmlImza;
            }
            else
            {
                // ImportNode with deep = true copies the whole signature subtree into the new
                // document, so later XPath and canonicalization do not walk the large original.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.RemoveAll();
                imzaNode = xmlDoc.ImportNode(xmlImza, true);

                foreach (XmlAttribute attr in xmlImza.OwnerDocument.DocumentElement.Attributes)
                {
                    // Copies the root element's xmlns declarations onto the copy so that prefixes
                    // inherited from the original root still resolve. The declaration for the
                    // signature's own prefix is skipped because the imported element already
                    // carries it.
                    if (attr.Name.StartsWith("xmlns") && attr.Name != (imzaNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + imzaNode.Prefix))
                    {
                        XmlAttribute newAttr = xmlDoc.CreateAttribute(attr.Name);
                        newAttr.Value = attr.Value;
                        imzaNode.Attributes.Append(newAttr);
                    }
                }
                // The copy becomes the root of the new document, so paths relative to imzaNode
                // work as they do on the live node.
                xmlDoc.AppendChild(imzaNode);
            }

            // descendant-or-self::node() does not return attribute nodes, so the //@* branch adds
            // them. Without it the attributes would be left out of the node set given to the
            // canonicalizer.
            string xPath = "./ds:Object[not(xades:QualifyingProperties)]/descendant-or-self::node()|./ds:Object[not(xades:QualifyingProperties)]//@*";

            XmlNodeList nodes = imzaNode.SelectNodes(xPath, nsMgr);
            // When the signature has only the QualifyingProperties Object, nothing matches and an
            // empty array is returned, adding no bytes to the concatenation.
            if (nodes != null && nodes.Count > 0)
            {
                XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
                c14n.LoadInput(nodes);
                return ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
            }

            else
                return new byte[0];
        }
        /// <summary>
        /// Canonicalizes the unsigned signature properties as they stood when the time stamp at
        /// tsTime was made: archive stamps at or after tsTime are removed from a copy before the
        /// listed properties are serialized.
        /// </summary>
        private byte[] GetArchiveTimeStampUnsignedSignaturePropertiesBytes(XmlElement xmlImza, DateTime tsTime, XmlNamespaceManager nsMgr)
        {
            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            string imzaId = null;
            // The Id attribute is tried in three spellings, in order Id, id and ID; a signature
            // without any of them throws here.
            if (xmlImza.Attributes["Id"] != null)
                imzaId = xmlImza.Attributes["Id"].Value;
            else if (xmlImza.Attributes["id"] != null)
                imzaId = xmlImza.Attributes["id"].Value;
            else if (xmlImza.Attributes["ID"] != null)
            {
                imzaId = xmlImza.Attributes["ID"].Value;
            }
            else throw new Exception("id attribute'u bulunamadı");

            XmlDocument xmlDocClone = null;
            XmlNode imzaNode = null;

            // Removal of archive stamps below must never touch the live document, so this branch
            // clones the whole owner document and finds the signature again by its Id value.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.OwnerDocument.DocumentElement.Equals(xmlImza))
            {
                xmlDocClone = (XmlDocument)xmlImza.OwnerDocument.Clone();
                // Looks up the same Id in the three spellings inside the clone. If no ds:Signature
                // with that value is found, imzaNode is null and the SelectNodes call below
                // throws.
                imzaNode = xmlDocClone.SelectSingleNode("//ds:Signature[@Id='" + imzaId + "']|//ds:Signature[@id='" + imzaId + "']|//ds:Signature[@ID='" + imzaId + "']", nsMgr);
            }
            else
            {
                // ImportNode already yields a detached copy, so removing nodes from it leaves the
                // original untouched.
                xmlDocClone = new XmlDocument();
                xmlDocClone.RemoveAll();
                imzaNode = xmlDocClone.ImportNode(xmlImza, true);

                foreach (XmlAttribute attr in xmlImza.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attr.Name.StartsWith("xmlns") && attr.Name != (imzaNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + imzaNode.Prefix))
                    {
                        XmlAttribute newAttr = xmlDocClone.CreateAttribute(attr.Name);
                        newAttr.Value = attr.Value;
                        imzaNode.Attributes.Append(newAttr);
                    }
                }
                xmlDocClone.AppendChild(imzaNode);
            }

            // Lists every archive time-stamp token in the copy so that those not older than tsTime
            // can be cut out.
            string xPath1 = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/xades:EncapsulatedTimeStamp";
            foreach (object obj in imzaNode.SelectNodes(xPath1, nsMgr))
            {
                XmlElement element = (XmlElement)(XmlNode)obj;
                TimeStampToken timeStamp = new TimeStampToken();
                timeStamp.Decode(Convert.FromBase64String(element.InnerText));
                TimeStampValues values = new TimeStampValues(timeStamp, null, TimeStampType.Archive);
                // Stamps at or after tsTime are removed, including the one being checked. Example:
                // stamps at times T1 < T2; for T2 only T2 is removed and T1 stays in the input,
                // while for T1 both are removed.
                if (values.Time.CompareTo(tsTime) >= 0)
                {
                    XmlNode archiveTimeStamp = element.ParentNode;
                    // A TimeStampValidationData element directly after a removed stamp goes with
                    // it, since it belongs to that stamp and was added after it.
                    XmlNode timeStampValidationData = archiveTimeStamp.NextSibling;
                    if (timeStampValidationData != null && timeStampValidationData.Name == "TimeStampValidationData")
                        timeStampValidationData.ParentNode.RemoveChild(timeStampValidationData);
                    archiveTimeStamp.ParentNode.RemoveChild(archiveTimeStamp);
                }
            }

            // Starts empty and each line prepends a '|', so the union is built uniformly; the
            // Substring(1) below strips the leading separator.
            string xPath = "";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*";

            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp//@*";
            xPath += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/descendant-or-self::node()|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData//@*";

            // The union returns nodes in document order, so the properties are canonicalized in
            // the order they appear in the XML, not in the order listed above.
            XmlNodeList nodes = imzaNode.SelectNodes(xPath.Substring(1), nsMgr);

            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(nodes);
            return ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Canonicalizes ds:SignedInfo, ds:SignatureValue and ds:KeyInfo of the signature, the
        /// second block of archive time-stamp input. A missing KeyInfo simply adds nothing.
        /// </summary>
        private byte[] GetArchiveTimeStampXMLDSIGBytes(XmlElement xmlImza, XmlNamespaceManager nsMgr)
        {
            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            XmlNode imzaNode = null;

            // Same copy-or-use-live rule as in GetArchiveTimeStampOtherObjectBytes; nothing is
            // modified here, so the live node can be queried directly.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlImza.OwnerDocument.DocumentElement.Equals(xmlImza))
            {
                imzaNode = xmlImza;
            }
            else
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.RemoveAll();
                imzaNode = xmlDoc.ImportNode(xmlImza, true);

                foreach (XmlAttribute attr in xmlImza.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attr.Name.StartsWith("xmlns") && attr.Name != (imzaNode.Prefix.Length == 0 ? "xmlns" : "xmlns:" + imzaNode.Prefix))
                    {
                        XmlAttribute newAttr = xmlDoc.CreateAttribute(attr.Name);
                        newAttr.Value = attr.Value;
                        imzaNode.Attributes.Append(newAttr);
                    }
                }
                xmlDoc.AppendChild(imzaNode);
            }

            // Each element is paired with a //@* branch so that its attributes and those of its
            // descendants are included in the node set.
            string xPath = "./ds:SignedInfo/descendant-or-self::node()|./ds:SignedInfo//@*|./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*|./ds:KeyInfo/descendant-or-self::node()|./ds:KeyInfo//@*";
            XmlNodeList nodes = imzaNode.SelectNodes(xPath, nsMgr);


            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(nodes);
            return ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Concatenates the canonicalized data of each ds:Reference in SignedInfo order, the first
        /// block of archive time-stamp input.
        /// </summary>
        private byte[] GetArchiveTimeStampReferenceBytes(XmlElement xmlImza, XmlNamespaceManager nsMgr)
        {
            MemoryStream memoryStream = new MemoryStream();

            // Lookup order is Id, then id, then ID; a signature without any of them throws.
            XmlAttribute xmlAttribute = xmlImza.Attributes["Id"];
            if (xmlAttribute == null) xmlAttribute = xmlImza.Attributes["id"];
            if (xmlAttribute == null) xmlAttribute = xmlImza.Attributes["ID"];
            if (xmlAttribute == null) throw new Exception("Could Not Find Id Attribute");

            string Id = xmlAttribute.Value;

            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            var xpaths = new List<string>();
            // Each Reference becomes one XPath: a URI such as "#obj1" drops its first character
            // and selects the element whose Id, id or ID equals "obj1", and an empty URI selects
            // the whole document with "/".
            XmlNodeList refNodes = xmlImza.SelectNodes("./ds:SignedInfo/ds:Reference", nsMgr);
            for (int i = 0; i < refNodes.Count; i++)
            {
                XmlNode infRefNode = refNodes.Item(i);
                string xPath = "";
                XmlElement elsnode = (XmlElement)infRefNode;
                // Reading URI throws NullReferenceException when a Reference has no URI attribute
                // at all.
                if (elsnode.Attributes["URI"].Value.Length > 0)
                {
                    string uri = elsnode.Attributes["URI"].Value.Substring(1);
                    xPath = "//*[@Id='" + uri + "']|//*[@id='" + uri + "']|//*[@ID='" + uri + "']";
                    xpaths.Add(xPath);
                }
                else
                {
                    xpaths.Add("/");
                }
            }

            for (int i = 0; i < xpaths.Count; i++)
            {
                XmlNode attachedXmlNode = null;
                XmlNode parent = null;
                // SelectSingleNode with "/" returns the XmlDocument itself. When no element
                // carries the referenced Id, attachedNode is null and the next line throws.
                XmlNode attachedNode = xmlImza.OwnerDocument.DocumentElement.SelectSingleNode(xpaths[i], nsMgr);

                // The path starts with "//", so the search covers the whole document regardless of
                // attachedNode. Only the spelling Id is used, so a signature identified by id or
                // ID is not found here.
                XmlNodeList attachedAllSignatures = attachedNode.SelectNodes("//ds:Signature[@Id='" + xmlImza.GetAttribute("Id") + "']", nsMgr);

                if ((attachedAllSignatures != null) && (attachedAllSignatures.Count > 0))
                {
                    attachedXmlNode = attachedAllSignatures[0];
                    parent = attachedXmlNode.ParentNode;
                    // The signature element is detached while the referenced content is
                    // canonicalized, so an enveloped signature does not end up inside the data it
                    // signs.
                    parent.RemoveChild(attachedXmlNode);
                }


                XmlDocument attachDoc = new XmlDocument();
                attachDoc.RemoveAll();

                byte[] data;
                // For a whole-document reference the owner document is canonicalized directly; the
                // new attachDoc created above is discarded.
                if (attachedNode is XmlDocument)
                {
                    attachDoc = (XmlDocument)attachedNode;
                }
                else
                {
                    // An element reference is copied into its own document, with the root's
                    // namespace declarations added so that prefixes used inside it still resolve.
                    XmlNode imported = attachDoc.ImportNode(attachedNode, true);
                    foreach (XmlAttribute attr in xmlImza.OwnerDocument.DocumentElement.Attributes)
                    {
                        if (attr.Name.StartsWith("xmlns") && attr.Name != (imported.Prefix.Length == 0 ? "xmlns" : "xmlns:" + imported.Prefix))
                        {
                            XmlAttribute xmlns = attachDoc.CreateAttribute(attr.Name);
                            xmlns.Value = attr.Value;
                            imported.Attributes.Append(xmlns);
                        }
                    }

                    attachDoc.AppendChild(imported);
                }

                // The same transform object is reused on each pass; LoadInput replaces the
                // previous input before GetOutput is read.
                c14nTransform.LoadInput(attachDoc);
                data = ((MemoryStream)c14nTransform.GetOutput(typeof(Stream))).ToArray();

                // The signature is put back after canonicalization, as the last child of its
                // former parent.
                if (attachedXmlNode != null)
                {
                    parent.AppendChild(attachedXmlNode);
                }

                // Bytes are appended in Reference order, giving reference 1, then reference 2, and
                // so on with no separator.
                memoryStream.Write(data, 0, data.Length);
            }

            return memoryStream.ToArray();
        }
        /// <summary>
        /// Builds the input an archive time stamp taken at tsTime covers by joining four
        /// canonicalized blocks in a fixed order; tsTime only affects which later archive stamps
        /// are left out.
        /// </summary>
        private byte[] GetArchiveTimeStampBytesToBeStamped(DateTime tsTime)
        {
            MemoryStream memoryStream = new MemoryStream();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            // This order must stay: references, then SignedInfo, SignatureValue and KeyInfo, then
            // unsigned properties, then the other Objects. Reordering changes the bytes and breaks
            // comparison with the stamped digest.
            byte[] referenceBytes = GetArchiveTimeStampReferenceBytes(xmlNode, nsMgr);
            byte[] xmlDsigBytes = GetArchiveTimeStampXMLDSIGBytes(xmlNode, nsMgr);
            byte[] usBytes = GetArchiveTimeStampUnsignedSignaturePropertiesBytes(xmlNode, tsTime, nsMgr);
            byte[] otherObjectBytes = GetArchiveTimeStampOtherObjectBytes(xmlNode, nsMgr);


            memoryStream.Write(referenceBytes, 0, referenceBytes.Length);
            memoryStream.Write(xmlDsigBytes, 0, xmlDsigBytes.Length);
            memoryStream.Write(usBytes, 0, usBytes.Length);
            memoryStream.Write(otherObjectBytes, 0, otherObjectBytes.Length);

            return memoryStream.ToArray();
        }
        /// <summary>
        /// Canonicalizes SignatureValue, SignatureTimeStamp and both Complete*Refs properties, the
        /// input covered by a SigAndRefsTimeStamp.
        /// </summary>
        private byte[] GetSigAndRefsTimeStampBytesToBeStamped(XmlNode imzaNode)
        {
            MemoryStream memoryStream = new MemoryStream();


            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();


            System.Xml.XmlNode xmlImza = null;

            // Same copy-or-use-live rule as the archive helpers, applied to the node passed in.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || imzaNode.OwnerDocument.DocumentElement.Equals(imzaNode))
            {
                xmlImza = imzaNode;
            }
            else
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.RemoveAll();
                xmlImza = xmlDoc.ImportNode(imzaNode, true);

                foreach (XmlAttribute attr in imzaNode.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attr.Name.StartsWith("xmlns") && attr.Name != (xmlImza.Prefix.Length == 0 ? "xmlns" : "xmlns:" + xmlImza.Prefix))
                    {
                        XmlAttribute newAttr = xmlDoc.CreateAttribute(attr.Name);
                        newAttr.Value = attr.Value;
                        xmlImza.Attributes.Append(newAttr);
                    }
                }
                xmlDoc.AppendChild(xmlImza);
            }

            // Properties missing from the signature contribute nothing; the union still returns
            // the present ones in document order.
            XmlNodeList nodes = xmlImza.SelectNodes(
               "./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*" +

               //7.3 spec. by page 25.
               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()" +
               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*" +

               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()" +
               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*" +

               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()" +
               "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*" +

               "", nsMgr);

            //7.3.3.2 page 26.
            c14nTransform.LoadInput(nodes);

            // The MemoryStream created at the top is not used; the bytes come from the transform's
            // own output stream.
            return ((MemoryStream)c14nTransform.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Canonicalizes only CompleteCertificateRefs and CompleteRevocationRefs, the input covered
        /// by a RefsOnlyTimeStamp. It queries xmlNode directly, without the copy used elsewhere.
        /// </summary>
        private byte[] GetRefsOnlyTimeStampBytesToBeStamped()
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();


            // With neither property present, the node list is empty and the canonicalizer receives
            // an empty set.
            XmlNodeList nodes = xmlNode.SelectNodes(
                //7.3 spec. by page 25.
                "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()" +
                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*" +

                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()" +
                "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*", nsMgr);


            c14nTransform.LoadInput(nodes);

            return ((MemoryStream)c14nTransform.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Canonicalizes ds:SignatureValue, the input covered by a SignatureTimeStamp; it throws
        /// when the element is missing.
        /// </summary>
        private byte[] GetSignatureTimeStampBytesToBeStamped()
        {
            MemoryStream memoryStream = new MemoryStream();

            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            System.Xml.XmlNode xmlImza = null;

            // Copy-or-use-live rule as in the other helpers.
            if (!WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles || xmlNode.OwnerDocument.DocumentElement.Equals(xmlNode))
            {
                xmlImza = xmlNode;
            }
            else
            {
                // Here the new document shares the original NameTable, unlike the other copies,
                // which create a fresh one.
                XmlDocument xmlDoc = new XmlDocument(xmlNode.OwnerDocument.NameTable);
                xmlImza = xmlDoc.ImportNode(xmlNode, true);

                foreach (XmlAttribute attr in xmlNode.OwnerDocument.DocumentElement.Attributes)
                {
                    if (attr.Name.StartsWith("xmlns") && attr.Name != (xmlImza.Prefix.Length == 0 ? "xmlns" : "xmlns:" + xmlImza.Prefix))
                    {
                        XmlAttribute newAttr = xmlDoc.CreateAttribute(attr.Name);
                        newAttr.Value = attr.Value;
                        xmlImza.Attributes.Append(newAttr);
                    }
                }
                xmlDoc.AppendChild(xmlImza);
            }

            // The descendant-or-self step includes SignatureValue itself, so its own attributes
            // are also matched by the //@* part.
            XmlNodeList nodes = xmlImza.SelectNodes(
                "./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue/descendant-or-self::node()//@*"
                , nsMgr);

            // Checked here because an empty node set would still canonicalize to an empty result
            // without an error.
            if (nodes.Count == 0)
            {
                throw new Exception("SignatureValue elemanı bulunamadı.");
            }

            c14nTransform.LoadInput(nodes);

            return ((MemoryStream)c14nTransform.GetOutput(typeof(Stream))).ToArray();
        }
        /// <summary>
        /// Decodes each archive time-stamp token and pairs it with the bytes it covers, which
        /// depend on the token's own time.
        /// </summary>
        private List<TimeStampValues> FindAllArchiveTimeStamps()
        {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/xades:EncapsulatedTimeStamp";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);


            List<TimeStampValues> result = new List<TimeStampValues>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;

                TimeStampToken timeStamp = new TimeStampToken();
                timeStamp.Decode(Convert.FromBase64String(xmlElement.InnerText));

                // A first TimeStampValues without data is built only to read the token time; that
                // time then selects which archive stamps GetArchiveTimeStampBytesToBeStamped
                // leaves out.
                TimeStampValues tsV1 = new TimeStampValues(timeStamp, null, TimeStampType.Archive);
                result.Add(new TimeStampValues(timeStamp, GetArchiveTimeStampBytesToBeStamped(tsV1.Time), TimeStampType.Archive));
            }

            return result;
        }
        /// <summary>
        /// Decodes each SigAndRefsTimeStamp token and records it with type CAdES_X_T1. All tokens
        /// share the same covered bytes, which are recomputed for each token.
        /// </summary>
        private List<TimeStampValues> FindAllSigAndRefsTimeStamps()
        {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/xades:EncapsulatedTimeStamp";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);


            List<TimeStampValues> result = new List<TimeStampValues>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;

                TimeStampToken timeStamp = new TimeStampToken();
                timeStamp.Decode(Convert.FromBase64String(xmlElement.InnerText));
                // The covered bytes are computed from the live xmlNode, so they reflect the
                // document as it is at construction time.
                result.Add(new TimeStampValues(timeStamp, GetSigAndRefsTimeStampBytesToBeStamped(xmlNode), TimeStampType.CAdES_X_T1));
            }

            return result;
        }
        /// <summary>
        /// Decodes each RefsOnlyTimeStamp token and records it with type CAdES_X_T2, paired with
        /// the canonicalized reference properties.
        /// </summary>
        private List<TimeStampValues> FindAllRefsOnlyTimeStamps()
        {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/xades:EncapsulatedTimeStamp";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);


            List<TimeStampValues> result = new List<TimeStampValues>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                TimeStampToken timeStamp = new TimeStampToken();
                timeStamp.Decode(Convert.FromBase64String(xmlElement.InnerText));
                // Each token gets the same covered bytes, recomputed on every pass.
                result.Add(new TimeStampValues(timeStamp, GetRefsOnlyTimeStampBytesToBeStamped(), TimeStampType.CAdES_X_T2));
            }

            return result;
        }
        /// <summary>
        /// Decodes each SignatureTimeStamp and records it as type Signature. As a side effect it
        /// moves signingTime to the latest token time found.
        /// </summary>
        private List<TimeStampValues> FindAllSignatureTimeStamps()
        {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);

            List<TimeStampValues> result = new List<TimeStampValues>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                TimeStampToken timeStamp = new TimeStampToken();
                // Decodes the base64 InnerText of the whole SignatureTimeStamp element rather than
                // of its EncapsulatedTimeStamp child.
                timeStamp.Decode(Convert.FromBase64String(xmlElement.InnerText));

                var ts = new TimeStampValues(timeStamp, GetSignatureTimeStampBytesToBeStamped(), TimeStampType.Signature);
                result.Add(ts);


                // An unset signingTime takes the first token time, and later tokens replace it
                // only when newer. Example: tokens at 10:00 and 10:05 give 10:05; with 10:02
                // preset, 10:00 is skipped and 10:05 wins.
                if (!signingTime.HasValue || ts.Time.CompareTo(signingTime) > 0)
                    signingTime = ts.Time;
            }
            return result;
        }
        /// <summary>
        /// Scans GetTimeStamps(type) and keeps the entry with the latest time whose type equals the
        /// requested one. Returns null when nothing matches.
        /// </summary>
        private TimeStampValues getTimeStamp(TimeStampType type)
        {
            DateTime latest = DateTime.MinValue;
            TimeStampValues latestTS = null;
            // latest starts at DateTime.MinValue, so the first match with any later time is taken.
            foreach (TimeStampValues tsValues in GetTimeStamps(type))
            {
                // The comparison is strict, so of two tokens with equal times the first one listed
                // is kept.
                if (tsValues.TimeStamp.Type == type && Utils.CompareDateTime(tsValues.Time, latest) > 0)
                {
                    latestTS = tsValues;
                    latest = tsValues.Time;
                }
            }
            return latestTS;
        }
        /// <summary>
        /// Rebuilds the inherited timeStamps list from scratch, in the order archive, SigAndRefs,
        /// RefsOnly, signature. Any decode or canonicalization error in one of them propagates out
        /// of the constructor.
        /// </summary>
        private void InitializeAllTimeStamps()
        {
            timeStamps = new List<TimeStampValues>();
            timeStamps.AddRange(FindAllArchiveTimeStamps());
            timeStamps.AddRange(FindAllSigAndRefsTimeStamps());
            timeStamps.AddRange(FindAllRefsOnlyTimeStamps());
            // Signature time stamps are scanned last; their side effect on signingTime is what the
            // second constructor checks right after this call.
            timeStamps.AddRange(FindAllSignatureTimeStamps());
        }
        /// <summary>
        /// Turns each OCSPRef into an OcspResponsesID holding the digest of the response, its
        /// ProducedAt time and the responder identity.
        /// </summary>
        private List<OcspResponsesID> FindAllOcspRefs(XmlNamespaceManager nsMgr)
        {
            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:OCSPRefs/xades:OCSPRef";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);

            List<OcspResponsesID> result = new List<OcspResponsesID>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                // Missing DigestAlgAndValue, DigestMethod, DigestValue, OCSPIdentifier or
                // ProducedAt children make the following lookups throw NullReferenceException.
                XmlElement xmlDigestAlgAndValue = (XmlElement)xmlElement.SelectNodes("./xades:DigestAlgAndValue", nsMgr)[0];
                // Only the SHA-1 and SHA-256 URIs map to an OID; any other digest method leaves an
                // empty OID.
                string digestAlgName = ((XmlElement)xmlDigestAlgAndValue.SelectNodes("./ds:DigestMethod", nsMgr)[0]).Attributes["Algorithm"].Value;
                string oid = "";
                if (digestAlgName.Equals("http://www.w3.org/2000/09/xmldsig#sha1")) oid = "1.3.14.3.2.26";
                if (digestAlgName.Equals("http://www.w3.org/2001/04/xmlenc#sha256")) oid = "2.16.840.1.101.3.4.2.1";
                string base64dva = ((XmlElement)xmlDigestAlgAndValue.SelectNodes("./ds:DigestValue", nsMgr)[0]).InnerText;
                XmlElement xmlOcspId = (XmlElement)xmlElement.SelectNodes("./xades:OCSPIdentifier", nsMgr)[0];
                XmlElement xmlProducedAt = (XmlElement)xmlOcspId.SelectNodes("./xades:ProducedAt", nsMgr)[0];
                XmlElement xmlResponderIDNode = (XmlElement)xmlOcspId.SelectNodes("./xades:ResponderID", nsMgr)[0];
                XmlElement xmlResponderIDName = (XmlElement)xmlResponderIDNode.SelectNodes("./xades:ByName", nsMgr)[0];
                XmlElement xmlResponderIDKey = (XmlElement)xmlResponderIDNode.SelectNodes("./xades:ByKey", nsMgr)[0];

                OtherHashAlgAndValue ocspRepHash = new OtherHashAlgAndValue();
                ocspRepHash.HashAlgorithm.Algorithm.Value = oid;
                ocspRepHash.HashValue.Octet = Convert.FromBase64String(base64dva);


                OcspResponsesID ocspResponsesID = new OcspResponsesID();
                ocspResponsesID.OcspRepHash.SetValueAndType(ocspRepHash, 0x10);

                // ProducedAt text is converted to DER GeneralizedTime bytes by ParseFormattedDate
                // and then decoded into the ASN.1 field.
                ocspResponsesID.OcspIdentifier.ProducedAt.Decode(ParseFormattedDate(xmlProducedAt.InnerText));


                // ByName takes precedence: when both ByName and ByKey exist, the name is used and
                // the key is ignored.
                if (xmlResponderIDName != null)
                {
                    ocspResponsesID.OcspIdentifier.OcspResponderID.SetValueAndType(ParseIssuerField(xmlResponderIDName.InnerText), 1);
                }
                else if (xmlResponderIDKey != null)
                {
                    byte[] base64sha1 = Convert.FromBase64String(xmlResponderIDKey.InnerText);
                    KeyHash keyHash = new KeyHash();
                    keyHash.Octet = base64sha1;
                    // ByKey holds the base64 key hash, stored as a KeyHash with choice code 2,
                    // while a name uses code 1.
                    ocspResponsesID.OcspIdentifier.OcspResponderID.SetValueAndType(keyHash, 2);
                }
                else
                {
                    // An OCSPRef with neither responder form stops the whole list, and the
                    // exception propagates to RevocationReferences.
                    throw new Exception("OCSPRef needs byKey or byName");
                }

                result.Add(ocspResponsesID);
            }
            return result;
        }
        /// <summary>
        /// Turns each CRLRef into a CrlValidatedID holding the CRL digest, its number and its issue
        /// time.
        /// </summary>
        private List<CrlValidatedID> FindAllCrlRefs(XmlNamespaceManager nsMgr)
        {
            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:CRLRefs/xades:CRLRef";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);

            List<CrlValidatedID> result = new List<CrlValidatedID>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                // SelectSingleNode returns null for missing children, so a CRLRef lacking
                // DigestAlgAndValue, CRLIdentifier, IssueTime or Number throws
                // NullReferenceException further down.
                XmlElement xmlDigestAlgAndValue = (XmlElement)xmlElement.SelectSingleNode("./xades:DigestAlgAndValue", nsMgr);
                XmlElement xmlDigestMethod = (XmlElement)xmlDigestAlgAndValue.SelectSingleNode("./ds:DigestMethod", nsMgr);
                string digestAlgName = xmlDigestMethod.Attributes["Algorithm"].Value;
                string oid = "";
                if (digestAlgName.Equals("http://www.w3.org/2000/09/xmldsig#sha1")) oid = "1.3.14.3.2.26";
                if (digestAlgName.Equals("http://www.w3.org/2001/04/xmlenc#sha256")) oid = "2.16.840.1.101.3.4.2.1";

                string digestValue = ((XmlElement)xmlDigestAlgAndValue.SelectSingleNode("./ds:DigestValue", nsMgr)).InnerText;
                XmlElement xmlCrlIdentifier = (XmlElement)xmlElement.SelectSingleNode("./xades:CRLIdentifier", nsMgr);
                XmlElement xmlIssuer = (XmlElement)xmlCrlIdentifier.SelectSingleNode("./xades:Issuer", nsMgr);
                XmlElement xmlIssuedTime = (XmlElement)xmlCrlIdentifier.SelectSingleNode("./xades:IssueTime", nsMgr);
                XmlElement xmlCrlNumber = (XmlElement)xmlCrlIdentifier.SelectSingleNode("./xades:Number", nsMgr);

                OtherHashAlgAndValue hash = new OtherHashAlgAndValue();
                hash.HashAlgorithm.Algorithm.Value = oid;
                hash.HashValue.Octet = Convert.FromBase64String(digestValue);


                CrlValidatedID crlValidatedID = new CrlValidatedID();
                crlValidatedID.CrlHash.SetValueAndType(hash, 0x10);
                // The CRL number must be decimal text within Int32 range; larger numbers throw
                // OverflowException and non-numeric text throws FormatException.
                crlValidatedID.CrlIdentifier.CrlNumber.Value = Convert.ToInt32(xmlCrlNumber.InnerText);
                // The issue time is parsed with the current culture's date format, so the accepted
                // layouts depend on the machine's culture settings.
                crlValidatedID.CrlIdentifier.CrlIssuedTime.Value = DateTime.Parse(xmlIssuedTime.InnerText, CultureInfo.CurrentCulture.DateTimeFormat);

                result.Add(crlValidatedID);
            }

            return result;
        }
        /// <summary>
        /// Decodes each EncapsulatedCRLValue from base64 DER into a CertificateList, in document
        /// order.
        /// </summary>
        private List<CertificateList> FindAllCrlValues(XmlNamespaceManager nsMgr)
        {
            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/xades:CRLValues/xades:EncapsulatedCRLValue";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);
            List<CertificateList> result = new List<CertificateList>();
            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                CertificateList crl = new CertificateList();
                crl.Decode(Convert.FromBase64String(xmlElement.InnerText));
                result.Add(crl);
            }
            return result;
        }
        /// <summary>
        /// Each EncapsulatedOCSPValue holds a full OCSP response; its ResponseBytes are unwrapped
        /// to the inner BasicOCSPResponse.
        /// </summary>
        private List<BasicOCSPResponse> FindAllOCSPValues(XmlNamespaceManager nsMgr)
        {
            string xPath = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
            XmlNodeList xmlNodes = xmlNode.SelectNodes(xPath, nsMgr);

            List<BasicOCSPResponse> result = new List<BasicOCSPResponse>();

            foreach (XmlNode xmlNodeLocal in xmlNodes)
            {
                XmlElement xmlElement = (XmlElement)xmlNodeLocal;
                OCSPResponse ocspValue = new OCSPResponse();
                ocspValue.Decode(Convert.FromBase64String(xmlElement.InnerText));
                BasicOCSPResponse ocspResponse = new BasicOCSPResponse();
                // A response without ResponseBytes makes this access fail, since only the basic
                // response inside is kept.
                ocspResponse.Decode(ocspValue.ResponseBytes.Response.Octet);
                result.Add(ocspResponse);

            }
            return result;
        }
        private bool nodeExists(XmlElement xmlElement, string xPath, XmlNamespaceManager nsMgr)
        {
            XmlNodeList nodeList = xmlElement.SelectNodes(xPath, nsMgr);
            // A null list and an empty list both count as absent.
            if (nodeList == null || nodeList.Count < 1) return false;
            return true;
        }
        /// <summary>
        /// Builds a new manager on each call, binding ds, xades and xades141 to the XMLDSig, XAdES
        /// 1.3.2 and XAdES 1.4.1 namespaces. The XPath prefixes used throughout resolve through
        /// these bindings, whatever prefixes the document itself uses.
        /// </summary>
        private XmlNamespaceManager GetDefaultNSManager()
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            return nsMgr;
        }
        /// <summary>
        /// Splits a distinguished name on commas and adds the members in reverse order. Example:
        /// "CN=A, O=B, C=TR" is added as C, then O, then CN.
        /// </summary>
        private Name ParseIssuerField(string issuerText)
        {
            NameBuilder nameBuilder = new NameBuilder();
            string[] members = issuerText.Split(',');
            // Iterating from the last member puts the rightmost name part first into the builder.
            for (int i = members.Length - 1; i >= 0; i--)
            {
                // A member without '=' leaves parts with one element, and parts[1] throws
                // IndexOutOfRangeException; for a member with more than one '=', only the text
                // between the first and second is kept.
                string[] parts = members[i].Trim().Split('=');
                nameBuilder.AddMember(GetNameType(parts[0].Trim()), parts[1].Trim());
            }
            return nameBuilder.ToName();
        }
        /// <summary>
        /// Maps the short attribute keys of a name to NameType values. Matching is exact and
        /// case-sensitive, so "cn" or an unlisted key such as "E" throws.
        /// </summary>
        private NameType GetNameType(string str)
        {
            switch (str)
            {
                case "CN":
                    return NameType.CommonName;
                case "L":
                    return NameType.Locality;
                case "ST":
                    return NameType.State;
                case "SERIALNUMBER":
                    return NameType.SerialNumber;
                case "O":
                    return NameType.Organization;
                case "T":
                    return NameType.Title;
                case "OU":
                    return NameType.OrganizationalUnit;
                case "C":
                    return NameType.Country;
                case "STREET":
                    return NameType.Street;
                // An unknown key aborts the whole name, and with it the reference being built.
                default:
                    throw new Exception("beklenmedik tip: " + str);
            }
        }

        /// <summary>
        /// Turns a date string into DER GeneralizedTime bytes in UTC, with whole seconds.
        /// </summary>
        private byte[] ParseFormattedDate(string str)
        {
            AsnGeneralizedTime gt = new AsnGeneralizedTime();

            // Parses with the current culture; a value carrying an offset is converted to local
            // time here, and to UTC on the next line.
            DateTime dt = DateTime.Parse(str, CultureInfo.CurrentCulture.DateTimeFormat);
            //2022-08-16T06:44:55.588399100+03:00

            var dd = dt.ToUniversalTime().ToString("yyyyMMddHHmmssZ");

            // The UTC time is formatted as 14 digits plus a literal Z, so fractional seconds are
            // dropped. Example: 06:44:55.588+03:00 becomes 03:44:55 UTC, 15 ASCII bytes in all.
            List<byte> bytes = new List<byte>(Encoding.ASCII.GetBytes(dd));
            AsnLength len = new AsnLength(bytes.Count);
            // The length is inserted first and the tag second, both at index 0, so the final order
            // is tag, length, content.
            bytes.InsertRange(0, len.Encode());
            AsnTag asnTag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 24);
            bytes.InsertRange(0, asnTag.Encode());
            // Decoding the hand-built TLV into the GeneralizedTime type and encoding it again
            // yields the encoded bytes that ProducedAt.Decode expects.
            gt.Decode(bytes.ToArray());
            return gt.Encode();

        }


        #endregion



    }
}
