/*
 * Reads a XAdES-style XML signature element and presents it through the CMS-oriented
 * XmlSignatureInfo members. XPath queries run relative to xmlNode and use the ds, xades and
 * xades141 prefixes from GetDefaultNSManager. They pull out certificate digests, certificate and
 * revocation references and values, the signature value and encapsulated timestamp tokens, and
 * convert them into BelmeTo ASN.1 structures. For each kind of timestamp, the class rebuilds the
 * bytes the timestamp covers by canonicalizing chosen node sets with C14N, and getTimeStamp picks
 * the newest token of a type. SignatureType grades the element by which XAdES properties are
 * present, the signing-side overrides have empty bodies, and Verify returns success without
 * consulting its provider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Globalization;

using BelmeTo;
using ZalneRio.Config;
using CalvoTec.TimeStamp;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo.ESF;
using Welvirex.Math;
using Welvirex.Asn1Utils;
using Attribute = BelmeTo.X509.Attribute;

namespace ZalneRio {
    /// <summary>
    /// Represents Timestamp of a XmlDsig signature
    /// </summary>
    public class XmlTimeStampSignatureInfo : XmlSignatureInfo {
        /// <summary>
        /// Initializes a new instance of XmlTimeStampSignatureInfo class
        /// </summary>
        /// <param name="certificate">Certificate that is need to validate the signature.</param>
        /// <param name="signingTime">Time of signing.</param>
        /// <param name="xmlNode">XmlNode that represents this signature.</param>
        public XmlTimeStampSignatureInfo(CertificateInfo certificate, DateTime signingTime, XmlElement xmlNode) {
            // Stores the three values in fields of the base type. certificate is what Equals
            // compares, signingTime is what every signing-time getter returns, and xmlNode is the
            // context node for every XPath query in this class, so it must be an element that
            // belongs to a document.
            this.certificate = certificate;
            this.signingTime = signingTime;
            this.xmlNode = xmlNode;
        }

        /// <summary>
        /// Initializes a new instance of XmlTimeStampSignatureInfo class
        /// </summary>
        ///<param name="signingTime">Time of signing.</param>
        /// <param name="xmlNode">XmlNode that represents this signature.</param>
        public XmlTimeStampSignatureInfo(DateTime signingTime, XmlElement xmlNode) {
            // Same as the three-argument constructor except that certificate is not assigned here,
            // so Equals and Certificate see whatever the base type holds for it.
            this.signingTime = signingTime;
            this.xmlNode = xmlNode;
        }

        /// <summary>
        /// Timestamp attributes are not added to XML signatures.
        /// </summary>
        /// <param name="attr">TimeStamp Attribute.</param>
        /// <param name="type">TimeStamp type.</param>
        /// <param name="dtbs">Data to be stamped.</param>
        internal override void AddTimeStampAttribute(TimeStampAttr attr, TimeStampType type,
                                                       byte[] dtbs) {
        }

        /// <summary>
        /// No signer info is built for XML signatures.
        /// </summary>
        protected override void buildSignerInfo() {
        }

        /// <summary>
        /// Gets whether the signature has a signing certificate attribute.
        /// </summary>
        public bool HasSigningAttributes {
            get {
                // GetSignedAttribute answers for SIGNING_CERT with either a version 1 or a version
                // 2 attribute. This is therefore true when at least one xades:Cert digest is found
                // under SignedSignatureProperties, whatever its algorithm.
                return GetSignedAttribute( CryptographicOids.SIGNING_CERT ) != null;
            }
        }

        /// <summary>
        /// For SIGNING_CERT, builds the attribute from the XAdES SigningCertificate element instead
        /// of reading a CMS attribute. Every other OID is looked up among signerInfo's signed
        /// attributes.
        /// </summary>
        internal override Attribute GetSignedAttribute( string oid ) {
            if( oid == CryptographicOids.SIGNING_CERT ) {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                // The path is relative to xmlNode, so only this signature's own
                // SignedSignatureProperties are searched, not other signatures in the same
                // document.
                String signersExpr = "./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningCertificate/xades:Cert";
                XmlNodeList xmlSigners = xmlNode.SelectNodes( signersExpr, nsMgr );

                List<ESSCertID> esscerts = new List<ESSCertID>();
                List<ESSCertIDv2> esscertsv2 = new List<ESSCertIDv2>();
                // Each xades:Cert must contain CertDigest, with a DigestMethod carrying an
                // Algorithm attribute and a DigestValue. If any of these is missing, the casts and
                // lookups below end in a NullReferenceException rather than skipping the entry.
                foreach( XmlElement xmlSigner in xmlSigners ) {
                    XmlElement xmlDigest = (XmlElement)xmlSigner.SelectNodes( "./xades:CertDigest", nsMgr ).Item( 0 );
                    string xmlAlgUri = ((XmlElement)xmlDigest.SelectNodes( "ds:DigestMethod", nsMgr ).Item( 0 )).Attributes["Algorithm"].Value;
                    // Only the two URIs checked below are recognized. Any other URI leaves algOid
                    // empty, which sends the digest to the version 2 list with an empty algorithm
                    // OID.
                    string algOid = "";
                    if( xmlAlgUri.Equals( "http://www.w3.org/2000/09/xmldsig#sha1" ) ) {
                        algOid = CryptographicOids.SHA1;
                    }
                    if( xmlAlgUri.Equals( "http://www.w3.org/2001/04/xmlenc#sha256" ) ) {
                        algOid = CryptographicOids.SHA256;
                    }

                    string b64certhash = ((XmlElement)xmlDigest.SelectNodes( "ds:DigestValue", nsMgr ).Item( 0 )).InnerText;


                    // SHA-1 digests go into ESSCertID, which carries no algorithm field. Every
                    // other value of algOid needs ESSCertIDv2, which records the algorithm. For
                    // example, one SHA-1 Cert and one SHA-256 Cert give one entry in each list.
                    if( algOid == CryptographicOids.SHA1 ) {
                        ESSCertID essCertId = new ESSCertID();
                        essCertId.CertHash.Octet = Convert.FromBase64String( b64certhash );
                        esscerts.Add( essCertId );
                    } else {
                        ESSCertIDv2 essCertIdv2 = new ESSCertIDv2();
                        essCertIdv2.HashAlgorithm.Algorithm.Value = algOid;
                        essCertIdv2.CertHash.Octet = Convert.FromBase64String( b64certhash );
                        esscertsv2.Add( essCertIdv2 );
                    }
                }

                // When both lists have entries, only the version 1 attribute is returned and the
                // version 2 digests are not included. With no Cert elements at all, both checks
                // fail and the method returns null.
                if( esscerts.Count > 0 ) {
                    SigningCertificate signingCertAttr = new SigningCertificate();
                    signingCertAttr.Certs.AddRange( esscerts );

                    // Encoding the structure and decoding the bytes into an AsnOpenType turns it
                    // into a generic value that can be stored in Attribute.Values.
                    AsnOpenType signingCert = new AsnOpenType();
                    signingCert.Decode( signingCertAttr.Encode() );

                    Attribute attr = new Attribute {
                        Type = {
                        Value = CryptographicOids.SIGNING_CERT
                    }
                    };
                    attr.Values.Add( signingCert );

                    return attr;
                }

                if( esscertsv2.Count > 0 ) {
                    SigningCertificateV2 signingCertAttr = new SigningCertificateV2();
                    signingCertAttr.Certs.AddRange( esscertsv2 );

                    AsnOpenType signingCert = new AsnOpenType();
                    signingCert.Decode( signingCertAttr.Encode() );

                    // This attribute's type is SIGNING_CERTv2, so a caller that asked for
                    // SIGNING_CERT may receive an attribute whose Type differs from the requested
                    // OID.
                    Attribute attr = new Attribute {
                        Type = {
                        Value = CryptographicOids.SIGNING_CERTv2
                    }
                    };
                    attr.Values.Add( signingCert );

                    return attr;
                }
                return null;
            } else {
                // OIDs other than SIGNING_CERT are resolved through the CMS signed attributes held
                // by signerInfo, not through the XML.
                return BelmeTo.Utils.GetAttributeByOid( signerInfo.SignedAttrs, oid );
            }
        }

        /// <summary>
        /// Gets Certificate that is need to validate the signature.
        /// </summary>
        public override CertificateInfo Certificate {
            get {
                return base.Certificate;
            }
        }

        /// <summary>
        /// CertificateReferences that is of CAdES-C signature.
        /// </summary>
        internal override CompleteCertificateRefs CertificateReferences {
            // Builds the CAdES-style CompleteCertificateRefs from xades:CompleteCertificateRefs,
            // with one OtherCertID per xades:Cert in document order. When the element is absent,
            // the result is an empty collection rather than null.
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                String refExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/xades:CertRefs/xades:Cert";

                XmlNodeList xmlCertRefs = xmlNode.SelectNodes( refExpr, nsMgr );

                CompleteCertificateRefs completeCertRefs = new CompleteCertificateRefs();
                foreach( XmlElement xmlCertRef in xmlCertRefs ) {
                    XmlElement xmlCertDigest = xmlCertRef;
                    XmlElement xmlDigest = (XmlElement)xmlCertDigest.SelectNodes( "./xades:CertDigest", nsMgr ).Item( 0 );
                    string xmlAlgUri = ((XmlElement)xmlDigest.SelectNodes( "./ds:DigestMethod", nsMgr ).Item( 0 )).Attributes["Algorithm"].Value;
                    // As in GetSignedAttribute, only the two known digest URIs map to OIDs. Any
                    // other URI leaves the algorithm OID empty in the resulting
                    // OtherHashAlgAndValue.
                    string algOid = "";
                    if( xmlAlgUri.Equals( "http://www.w3.org/2000/09/xmldsig#sha1" ) ) {
                        algOid = CryptographicOids.SHA1;
                    }
                    if( xmlAlgUri.Equals( "http://www.w3.org/2001/04/xmlenc#sha256" ) ) {
                        algOid = CryptographicOids.SHA256;
                    }

                    string b64certhash = ((XmlElement)xmlDigest.SelectNodes( "./ds:DigestValue", nsMgr ).Item( 0 )).InnerText;

                    OtherHashAlgAndValue otherHasValAndAlg = new OtherHashAlgAndValue();
                    otherHasValAndAlg.HashAlgorithm.Algorithm.Value = algOid;
                    otherHasValAndAlg.HashValue.Octet = Convert.FromBase64String( b64certhash );

                    OtherCertID otherCertID = new OtherCertID();
                    // The hash is stored in its OtherHashAlgAndValue form (choice 16) even for
                    // SHA-1, so the algorithm OID always travels with the hash value.
                    otherCertID.OtherCertHash.SetValueAndType( otherHasValAndAlg, 16 /* CHOICE_OtherHashAlgAndValue */ );

                    // IssuerSerial and both of its children must be present. They are used without
                    // a null check, so a Cert lacking them throws a NullReferenceException.
                    XmlElement xmlIssuerSerial = (XmlElement)xmlCertDigest.SelectNodes( "./xades:IssuerSerial", nsMgr ).Item( 0 );
                    XmlElement xmlIssuerName = (XmlElement)xmlIssuerSerial.SelectSingleNode( "./ds:X509IssuerName", nsMgr );
                    XmlElement xmlIssuerSerialNumber = (XmlElement)xmlIssuerSerial.SelectSingleNode( "./ds:X509SerialNumber", nsMgr );

                    // The serial number is built from the X509SerialNumber text through
                    // AsnBigInteger, and only its octet-string form is copied into IssuerSerial.
                    otherCertID.IssuerSerial.SerialNumber.OctetString = new AsnBigInteger( xmlIssuerSerialNumber.InnerText ).OctetString;

                    GeneralName generalName = new GeneralName();
                    // The issuer text, for example "CN=A, O=B", becomes a Name through
                    // ParseIssuerField. It is then wrapped as a directory-name GeneralName (choice
                    // 4), which is the only entry added to Issuer.
                    generalName.SetValueAndType( ParseIssuerField( xmlIssuerName.InnerText ), 4 /* CHOICE_DirectoryName */);
                    otherCertID.IssuerSerial.Issuer.Add( generalName );

                    completeCertRefs.Add( otherCertID );
                }
                return completeCertRefs;
            }
        }

        /// <summary>
        /// Collects certificates from two places: directly under UnsignedSignatureProperties and
        /// inside xades141:TimeStampValidationData. The XPath union returns them in document order,
        /// and each is decoded from Base64 into a CertificateInfo.
        /// </summary>
        internal override List<CertificateInfo> CertificateValues {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                String refExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades:CertificateValues/xades:EncapsulatedX509Certificate";
                refExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/" +
                          "xades:CertificateValues/xades:EncapsulatedX509Certificate";

                XmlNodeList xmlCertValues = xmlNode.SelectNodes( refExpr, nsMgr );

                List<CertificateInfo> certificateValues = new List<CertificateInfo>();
                foreach( XmlElement xmlCertValue in xmlCertValues ) {
                    // Convert.FromBase64String skips whitespace, so line-wrapped Base64 still
                    // decodes. Any other non-Base64 character throws a FormatException and aborts
                    // the whole getter.
                    string b64certificate = ((XmlElement)xmlCertValue).InnerText;

                    certificateValues.Add( new CertificateInfo( Convert.FromBase64String( b64certificate ) ) );
                }
                return certificateValues;
            }
        }

        /// <summary>
        /// Has an empty body, so no content-type attribute is added for XML signatures.
        /// </summary>
        protected override void ContentTypeAddingProcess( List<Pkcs9Attribute> attrs ) {
            return;
        }

        internal override List<CrlOcspRef> CrlOcspReferences {
            get {
                return base.CrlOcspReferences;
            }
        }

        internal override List<CRLListID> CrlReferences {
            get {
                return base.CrlReferences;
            }
        }

        internal override List<CertificateList> CrlValues {
            get {
                return base.CrlValues;
            }
        }

        public override bool Equals( object obj ) {
            // Equality depends only on the certificate, and any XmlSignatureInfo with an equal
            // Certificate counts as equal. Two instances whose certificates are both null compare
            // equal, because object.Equals(null, null) is true.
            return obj is XmlSignatureInfo && object.Equals( certificate, (obj as XmlSignatureInfo).Certificate );
        }

        internal override TimeStampValues GetArchiveTimeStamp() {
            // getTimeStamp returns the archive timestamp with the greatest time, or null when
            // there is none.
            return getTimeStamp( TimeStampType.Archive );
        }

        internal override TimeStampValues GetCAdES_T1_TimeStamp() {
            // SigAndRefsTimeStamp tokens are tagged CAdES_X_T1 by FindAllSigAndRefsTimeStamps, so
            // this returns the newest of those.
            return getTimeStamp( TimeStampType.CAdES_X_T1 );
        }

        internal override TimeStampValues GetCAdES_T2_TimeStamp() {
            // RefsOnlyTimeStamp tokens are tagged CAdES_X_T2 by FindAllRefsOnlyTimeStamps, so this
            // returns the newest of those.
            return getTimeStamp( TimeStampType.CAdES_X_T2 );
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        internal override TimeStampValues GetLatestArchiveTimeStamp() {
            // Uses the same lookup as GetArchiveTimeStamp, because getTimeStamp already picks the
            // archive timestamp with the greatest time.
            return getTimeStamp( TimeStampType.Archive );
        }

        internal override TimeStampValues GetSignatureTimeStamp() {
            // Returns the newest token tagged Signature, which FindAllSignatureTimeStamps assigns
            // to xades:SignatureTimeStamp entries.
            return getTimeStamp( TimeStampType.Signature );
        }

        public override DateTime GetSigningTime() {
            // Returns the value given to the constructor, not a time read from the XML.
            return signingTime.Value;
        }

        public override DateTime GetSigningTime( SigningTimeLevel signingTimeLevel ) {
            // The requested level is ignored, and the constructor value is returned for every
            // level.
            return signingTime.Value;
        }

        public override List<TimeStampValues> GetTimeStamps( TimeStampType type ) {
            return base.GetTimeStamps( type );
        }

        public override bool HasSigningTimeAttribute {
            get {
                // Always true, because the signing time comes from the constructor rather than
                // from an attribute that might be absent.
                return true;
            }
        }

        internal override bool IsSignerOrOneOfRoots( CertificateInfo cert ) {
            return base.IsSignerOrOneOfRoots( cert );
        }

        internal override int Level {
            get {
                // Fixed at 1, whichever XAdES properties SignatureType finds in the element.
                return 1;
            }
        }

        protected override byte[] Message {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                // Reads the raw signature bytes by Base64-decoding ds:SignatureValue. The getter
                // returns null when that element is absent, and SignatureValue returns the same
                // result.
                XmlNode xmlSignatureValue = xmlNode.SelectSingleNode( "./ds:SignatureValue", nsMgr );

                if( xmlSignatureValue == null ) {
                    return null;
                }
                byte[] sigValue = Convert.FromBase64String( xmlSignatureValue.InnerText); 
                return sigValue;
            }
        }

        internal override List<OcspListID> OcspReferences {
            get {
                return base.OcspReferences;

            }
        }

        internal override List<BasicOCSPResponse> OcspValues {
            get {
                return base.OcspValues;
            }
        }

        /// <summary>
        /// Returns the full OCSPResponse wrappers from the same two locations FindAllOCSPValues
        /// reads, but without unwrapping the inner basic response.
        /// </summary>
        protected internal List<OCSPResponse> OcspValuesNB {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                String refExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
                refExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/" +
                          "xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";

                XmlNodeList xmlOcspValues = xmlNode.SelectNodes( refExpr, nsMgr );

                List<OCSPResponse> ocspValues = new List<OCSPResponse>();
                foreach( XmlElement xmlOcspValue in xmlOcspValues ) {
                    string b64ocsp = ((XmlElement)xmlOcspValue).InnerText;

                    OCSPResponse ocspResp = new OCSPResponse();
                    // A value that is not a valid OCSPResponse encoding makes Decode fail, which
                    // aborts the whole list rather than skipping the entry.
                    ocspResp.Decode( Convert.FromBase64String( b64ocsp ) );
                    ocspValues.Add( ocspResp );
                }
                return ocspValues;
            }
        }

        internal override byte[] PDataBytes {
            get {
                // Always null, because an XML signature carries no CMS content bytes here.
                return null;
            }
        }

        /// <summary>
        /// Packs every OCSP and CRL reference into a single CrlOcspRef. The collection therefore
        /// holds exactly one entry even when the XML has no references; in that case both inner
        /// lists are empty.
        /// </summary>
        internal override CompleteRevocationRefs RevocationReferences {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                CompleteRevocationRefs completeRevocRefs = new CompleteRevocationRefs();
                CrlOcspRef crlOcspRef = new CrlOcspRef();
                // FindAllOcspRefs throws when an OCSPRef has neither ByName nor ByKey.
                // FindAllCrlRefs throws when Number or IssueTime cannot be parsed. Either failure
                // aborts this getter.
                crlOcspRef.Ocspids.OcspResponses.AddRange( FindAllOcspRefs( nsMgr ) );
                crlOcspRef.Crlids.Crls.AddRange( FindAllCrlRefs( nsMgr ) );

                completeRevocRefs.Add( crlOcspRef );

                return completeRevocRefs;
            }
        }

        /// <summary>
        /// Builds one RevocationValues from the CRL and OCSP values found both directly in
        /// RevocationValues and inside TimeStampValidationData.
        /// </summary>
        internal override RevocationValues RevocationValues {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();

                RevocationValues revocationValues = new RevocationValues();
                revocationValues.CrlVals.AddRange( FindAllCrlValues( nsMgr ) );
                revocationValues.OcspVals.AddRange( FindAllOCSPValues( nsMgr ) );
                return revocationValues;
            }
        }

        public override string SignatureAlgorithm {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                string sigAlgExpr = "./ds:SignedInfo/ds:SignatureMethod";
                // A missing SignatureMethod element or Algorithm attribute makes the following
                // line throw a NullReferenceException.
                XmlElement sigAlg = (XmlElement)xmlNode.SelectNodes( sigAlgExpr, nsMgr ).Item( 0 );

                string sigAlgOid = sigAlg.Attributes["Algorithm"].Value;
                // Maps the ds:SignatureMethod Algorithm URI to the dotted OID string each case
                // returns. A URI not listed in the switch gives null.
                switch( sigAlgOid ) {
                    case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                        return CryptographicOids.SHA1_RSA;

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
                }
                return null;
            }
        }

        /// <summary>
        /// Grades the signature by the XAdES elements it contains. The grade climbs from BES to
        /// EST, ESC and ESX_L and stops at the first level whose elements are missing, then checks
        /// the X and archive variants on top.
        /// </summary>
        public override SignatureType SignatureType {
            get {
                XmlNamespaceManager nsMgr = GetDefaultNSManager();
                SignatureType XadesType = SignatureType.None;

                // An element without an Id attribute is graded None, even when every other element
                // is present.
                if( !nodeExists( xmlNode, "./@Id", nsMgr ) ) {
                    return XadesType;
                }

                // Every core XMLDSig child, plus QualifyingProperties/SignedProperties under
                // ds:Object, must exist. If any one is missing, the grade is None.
                if( !(nodeExists( xmlNode, "./ds:SignedInfo", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:SignedInfo/ds:CanonicalizationMethod", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:SignedInfo/ds:SignatureMethod", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:SignedInfo/ds:Reference", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:SignatureValue", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:Object", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties", nsMgr ) &&
                      nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:SignedProperties", nsMgr ) ) ) {
                    return XadesType;
                }

                XadesType = SignatureType.BES;

                // Only an EncapsulatedTimeStamp inside SignatureTimeStamp counts. For example, a
                // signature with that timestamp and CompleteCertificateRefs but no
                // CompleteRevocationRefs stops at EST.
                if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/xades:EncapsulatedTimeStamp", nsMgr ) ) {
                    XadesType = SignatureType.EST;
                } else {
                    return XadesType;
                }

                // Both reference elements are required. Either one alone leaves the grade at EST.
                if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs", nsMgr )
                    &&
                    nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs", nsMgr ) ) {
                    XadesType = SignatureType.ESC;
                } else {
                    return XadesType;
                }

                // ESX_L needs both CertificateValues and RevocationValues. With only one of them,
                // the grade stays ESC.
                if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues", nsMgr )
                    &&
                    nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues", nsMgr ) ) {
                    XadesType = SignatureType.ESX_L;
                } else {
                    return XadesType;
                }

                // When SigAndRefsTimeStamp and RefsOnlyTimeStamp both exist, the first check wins
                // and the grade is ESX_L_T1. With neither, the grade stays ESX_L and the archive
                // check below still runs.
                if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp", nsMgr ) ) {
                    XadesType = SignatureType.ESX_L_T1;
                } else if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp", nsMgr ) ) {
                    XadesType = SignatureType.ESX_L_T2;
                }

                // An ArchiveTimeStamp replaces any ESX_L variant. It is only checked after the
                // ESX_L conditions passed, so an archive timestamp on a signature lacking
                // CertificateValues or RevocationValues does not give ESA.
                if( nodeExists( xmlNode, "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp", nsMgr ) ) {
                    XadesType = SignatureType.ESA;
                }

                return XadesType;
            }
        }

        public override byte[] SignatureValue {
            get {
                // Same bytes as Message: the decoded ds:SignatureValue, or null when it is absent.
                return Message;
            }
        }

        public override DateTime SigningTimeAttrValue {
            get {
                return signingTime.Value;
            }
        }

        public override TimeStampValues TimeStamp {
            get {
                return base.TimeStamp;
            }
        }

        public override List<TimeStampValues> TimeStamps {
            get {
                return base.TimeStamps;
            }
        }

        public override string ToString() {
            return base.ToString();
        }

        protected override void UnsafeSignFinalize( SignerInfo sinfo ) {
            // Has an empty body, so signer info is not finalized for this type.
            return;
        }

        protected override void UnsafeSignInit() {
            // Has an empty body, so no signing preparation happens for this type.
            return;
        }

        /// <summary>
        /// Returns a successful result for the signature.
        /// </summary>
        /// <param name="provider">Verification provider.</param>
        /// <returns></returns>
        public override Result Verify( IVerificationProvider provider ) {
            // Builds a Success result for every call without reading the provider or the XML.
            Result result = new Result( this, ResultCode.Success );
            result.Message = "İmza Kriptografik Olarak Geçerli";
            return result;
        }

        public bool IsLastTS { get; set; }

        #region Private methods

        /// <summary>
        /// Produces the canonical bytes of the unsigned signature properties that an archive
        /// timestamp taken at tsTime covers. It edits a clone of the whole owner document, so the
        /// removals below never change the document that xmlNode belongs to.
        /// </summary>
        private byte[] GetArchiveTimeStampUnsignedSignaturePropertiesBytes( XmlElement xmlImza, DateTime tsTime, XmlNamespaceManager nsMgr ) {

            XmlDsigC14NTransform t = new XmlDsigC14NTransform();

            //unsigned signature properites
            string namespaceId = xmlImza.Attributes["Id"].Value;

            // XmlNode.Clone makes a deep copy, so this is an independent document that can be
            // edited freely.
            XmlDocument xd = (XmlDocument)xmlImza.OwnerDocument.Clone();

            // The signature is located again in the clone through its Id attribute. That attribute
            // must exist, because the earlier Attributes["Id"].Value lookup throws on a signature
            // without one.
            string xpath = "//ds:Signature[@Id='" + namespaceId +
                   "']/ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/xades:EncapsulatedTimeStamp";

            foreach( XmlElement tsNode in xd.SelectNodes( xpath, nsMgr ) ) {

                TimeStampToken tst = new TimeStampToken();
                tst.Decode( Convert.FromBase64String( tsNode.InnerText ) );

                TimeStampValues tsv = new TimeStampValues( tst, null, TimeStampType.Archive );
                // Each archive timestamp is decoded only to read its time. A timestamp at or after
                // tsTime has its parent xades141:ArchiveTimeStamp removed. Example: with stamps at
                // t1 < t2 < t3 and tsTime = t2, the stamps at t2 and t3 are removed and t1 is
                // kept, matching what existed when t2 was requested.
                if( tsv.Time.CompareTo( tsTime ) >= 0 )//timestamplerimizden ekleyecegimiz timestamp sonra geliyorsa bunlari silmemiz lazim.
                {
                    XmlNode previousElement = tsNode.ParentNode;
                    XmlNode parentofpreviousElement = previousElement.ParentNode;
                    parentofpreviousElement.RemoveChild( previousElement );
                }
            }

            // The first ds:Signature in the clone with the same Id becomes the context node for
            // the relative paths below.
            XmlNode xmlProps = xd.SelectNodes( "//ds:Signature[@Id='" + namespaceId + "']", nsMgr )[0];

            // Each piece starts with "|", so the finished string begins with a separator that
            // Substring(1) removes later. For example, "" + "|a" + "|b" becomes "a|b".
            string uPathExpr = "";
            // sig tsp
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*";
            //CounterSignature
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature//@*";
            // CompleteCertificateRefs
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*";
            //CompleteRevocationRefs
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*";
            //AttributeCertificateRefs
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeCertificateRefs//@*";
            //AttributeRevocationRefs
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationRefs//@*";
            //sigandrefstp
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp//@*";
            //refsonlytp
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp//@*";
            //CertificateValues
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CertificateValues//@*";
            //RevocationValues
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RevocationValues//@*";
            //AttrAuthoritiesCertValues
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttrAuthoritiesCertValues//@*";
            //AttributeRevocationValues
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:AttributeRevocationValues//@*";
            //ArchiveTimeStamp and TimeStampValidationData
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp//@*";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/descendant-or-self::node()";
            uPathExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:TimeStampValidationData//@*";

            // The union is a node set, and C14N writes the selected nodes in document order. The
            // canonical output therefore follows the XML layout, not the order in which the parts
            // are listed above.
            XmlNodeList upElements = xmlProps.SelectNodes( uPathExpr.Substring( 1 ), nsMgr );

            // The default XmlDsigC14NTransform is canonical XML without comments. Given a node
            // list as input, it writes only the listed nodes.
            XmlDsigC14NTransform up = new XmlDsigC14NTransform();
            up.LoadInput( upElements );

            // GetOutput(typeof(Stream)) returns a Stream, which the code casts to MemoryStream so
            // that ToArray can copy out all the bytes.
            byte[] upData = ((MemoryStream)up.GetOutput( typeof( Stream ) )).ToArray();
            return upData;
        }

        /// <summary>
        /// Returns the canonical bytes of SignedInfo, SignatureValue and KeyInfo, each with its
        /// subtree and attributes. A signature without KeyInfo contributes nothing for that part.
        /// </summary>
        private byte[] GetArchiveTimeStampXMLDSIGBytes( XmlElement xmlImza, XmlNamespaceManager nsMgr ) {

            XmlDsigC14NTransform t = new XmlDsigC14NTransform();

            //xmldsig
            string xDExpr = "./ds:SignedInfo/descendant-or-self::node()|" +
                                                  "./ds:SignedInfo//@*|" +
                                                  "./ds:SignatureValue/descendant-or-self::node()|" +
                                                  "./ds:SignatureValue//@*|" +
                                                  "./ds:KeyInfo/descendant-or-self::node()|" +
                                                  "./ds:KeyInfo//@*";

            XmlNodeList xDElements = xmlImza.SelectNodes( xDExpr, nsMgr );

            XmlDsigC14NTransform xD = new XmlDsigC14NTransform();
            xD.LoadInput( xDElements );

            byte[] xDData = ((MemoryStream)xD.GetOutput( typeof( Stream ) )).ToArray();
            return xDData;
        }

        /// <summary>
        /// Canonicalizes every element the ds:Reference entries point to and concatenates the
        /// results in reference order into one buffer.
        /// </summary>
        private byte[] GetArchiveTimeStampReferenceBytes( XmlElement xmlImza, XmlNamespaceManager nsMgr ) {

            MemoryStream partialFile = new MemoryStream();
            string namespaceId = xmlImza.Attributes["Id"].Value;

            foreach( XmlElement xmlReference in xmlImza.SelectNodes( "./ds:SignedInfo/ds:Reference", nsMgr ) ) {
                // The URI is taken as a same-document fragment such as "#obj1", and Substring(1)
                // drops the first character to give "obj1". An empty URI throws
                // ArgumentOutOfRangeException, and a missing URI attribute throws
                // NullReferenceException.
                string refURI = xmlReference.Attributes["URI"].Value.Substring( 1 );

                string xpath = "//*[@Id='" + refURI + "']";

                // A fresh deep clone per reference means the removal below affects only this
                // iteration's copy, and the next reference sees the full document again.
                XmlNodeList rList = ((XmlDocument)xmlImza.OwnerDocument.Clone()).SelectNodes( xpath, nsMgr );
                if( rList == null || rList.Count < 1 ) {
                    // A reference whose target Id is not found aborts the whole computation
                    // instead of being skipped.
                    throw new Exception( "Could not find node with Id: " + refURI );
                }

                XmlElement root = (XmlElement)rList[0];

                //remove the signature itself
                XmlNodeList timestamps = root.SelectNodes( ".//ds:Signature[@Id='" + namespaceId + "']", nsMgr );
                if( timestamps != null && timestamps.Count > 0 ) {
                    XmlNode tNode = timestamps.Item( 0 );
                    tNode.ParentNode.RemoveChild( tNode );
                }

                // descendant-or-self::node() takes the referenced subtree, and //@* adds attribute
                // nodes for the canonicalizer.
                XmlNodeList rElements = root.SelectNodes( "descendant-or-self::node()|//@*", nsMgr );

                //Reference
                XmlDsigC14NTransform r = new XmlDsigC14NTransform();

                r.LoadInput( rElements );

                byte[] rData = ((MemoryStream)r.GetOutput( typeof( Stream ) )).ToArray();
                // Each reference's canonical bytes are appended directly after the previous ones,
                // with no separator between them.
                partialFile.Write( rData, 0, rData.Length );
            }
            return partialFile.ToArray();
        }

        /// <summary>
        /// The archive-timestamp input is three parts in a fixed order: referenced data, then the
        /// XMLDSig elements, then the unsigned properties as they stood before tsTime. Changing the
        /// order changes the resulting bytes.
        /// </summary>
        private byte[] GetArchiveTimeStampBytesToBeStamped( DateTime tsTime ) {

            MemoryStream fileAll = new MemoryStream();
            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            byte[] refData = GetArchiveTimeStampReferenceBytes( xmlNode, nsMgr );
            byte[] xdData = GetArchiveTimeStampXMLDSIGBytes( xmlNode, nsMgr );
            byte[] unsignedSignaturePropertiesBytes = GetArchiveTimeStampUnsignedSignaturePropertiesBytes( xmlNode, tsTime, nsMgr );

            fileAll.Write( refData, 0, refData.Length );
            fileAll.Write( xdData, 0, xdData.Length );
            fileAll.Write( unsignedSignaturePropertiesBytes, 0, unsignedSignaturePropertiesBytes.Length );

            return fileAll.ToArray();
        }

        /// <summary>
        /// SigAndRefsTimeStamp input is SignatureValue, SignatureTimeStamp and both Complete*Refs
        /// elements, canonicalized together as one node set in document order.
        /// </summary>
        private byte[] GetSigAndRefsTimeStampBytesToBeStamped() {
            MemoryStream fileAll = new MemoryStream();

            XmlDsigC14NTransform t = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            XmlNodeList pdElements = xmlNode.SelectNodes( "./ds:SignatureValue/descendant-or-self::node()|" +
                                                          "./ds:SignatureValue//@*|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp/descendant-or-self::node()|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp//@*|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*",
                                                          nsMgr );

            t.LoadInput( pdElements );

            byte[] pdData = ((MemoryStream)t.GetOutput( typeof( Stream ) )).ToArray();
            return pdData;
        }

        /// <summary>
        /// RefsOnlyTimeStamp input is just CompleteCertificateRefs and CompleteRevocationRefs,
        /// canonicalized together in document order.
        /// </summary>
        private byte[] GetRefsOnlyTimeStampBytesToBeStamped() {
            MemoryStream fileAll = new MemoryStream();

            XmlDsigC14NTransform t = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            XmlNodeList pdElements = xmlNode.SelectNodes( "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs/descendant-or-self::node()|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteCertificateRefs//@*|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/descendant-or-self::node()|" +
                                                          "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs//@*",
                                                          nsMgr );

            t.LoadInput( pdElements );

            byte[] pdData = ((MemoryStream)t.GetOutput( typeof( Stream ) )).ToArray();
            return pdData;
        }

        /// <summary>
        /// The signature timestamp input is the canonical form of ds:SignatureValue with its
        /// attributes and nothing else.
        /// </summary>
        private byte[] GetSignatureTimeStampBytesToBeStamped()
        {
            XmlDsigC14NTransform t = new XmlDsigC14NTransform();

            XmlNamespaceManager nsMgr = GetDefaultNSManager();

            XmlNodeList pdElements = xmlNode.SelectNodes(
                "./ds:SignatureValue/descendant-or-self::node()|" +
                "./ds:SignatureValue//@*",
                nsMgr);

            t.LoadInput(pdElements);

            byte[] pdData = ((MemoryStream)t.GetOutput(typeof(Stream))).ToArray();
            return pdData;
            
        }

        /// <summary>
        /// Each archive token is decoded once to learn its time. That time is passed to
        /// GetArchiveTimeStampBytesToBeStamped, so the rebuilt input leaves out this token and
        /// every later one.
        /// </summary>
        private List<TimeStampValues> FindAllArchiveTimeStamps() {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();
            String tsExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades141:ArchiveTimeStamp/xades:EncapsulatedTimeStamp";

            XmlNodeList xmlTimeStamps = xmlNode.SelectNodes( tsExpr, nsMgr );

            List<TimeStampValues> timeStamps = new List<TimeStampValues>();
            foreach( XmlElement xmlTimeStamp in xmlTimeStamps ) {
                string b64bytes = ((XmlElement)xmlTimeStamp).InnerText;

                TimeStampToken tst = new TimeStampToken();
                tst.Decode( Convert.FromBase64String( b64bytes ) );

                // This first TimeStampValues is built with null data only so that its Time can be
                // read.
                TimeStampValues tsv = new TimeStampValues( tst, null, TimeStampType.Archive );

                // The covered bytes are rebuilt from cloned documents for each token, so the work
                // grows with the number of archive timestamps.
                timeStamps.Add( new TimeStampValues( tst, GetArchiveTimeStampBytesToBeStamped( tsv.Time ), TimeStampType.Archive ) );
            }

            return timeStamps;
        }

        /// <summary>
        /// Tags every SigAndRefsTimeStamp token CAdES_X_T1. The covered bytes do not depend on the
        /// token, but they are recomputed for each one.
        /// </summary>
        private List<TimeStampValues> FindAllSigAndRefsTimeStamps() {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();
            String tsExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SigAndRefsTimeStamp/xades:EncapsulatedTimeStamp";

            XmlNodeList xmlTimeStamps = xmlNode.SelectNodes( tsExpr, nsMgr );

            List<TimeStampValues> timeStamps = new List<TimeStampValues>();
            foreach( XmlElement xmlTimeStamp in xmlTimeStamps ) {
                string b64bytes = ((XmlElement)xmlTimeStamp).InnerText;

                TimeStampToken tst = new TimeStampToken();
                tst.Decode( Convert.FromBase64String( b64bytes ) );

                timeStamps.Add( new TimeStampValues( tst, GetSigAndRefsTimeStampBytesToBeStamped(), TimeStampType.CAdES_X_T1 ) );
            }

            return timeStamps;
        }

        /// <summary>
        /// Tags every RefsOnlyTimeStamp token CAdES_X_T2, and pairs each one with the canonical
        /// bytes of the two reference elements.
        /// </summary>
        private List<TimeStampValues> FindAllRefsOnlyTimeStamps() {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();
            String tsExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:RefsOnlyTimeStamp/xades:EncapsulatedTimeStamp";

            XmlNodeList xmlTimeStamps = xmlNode.SelectNodes( tsExpr, nsMgr );

            List<TimeStampValues> timeStamps = new List<TimeStampValues>();
            foreach( XmlElement xmlTimeStamp in xmlTimeStamps ) {
                string b64bytes = ((XmlElement)xmlTimeStamp).InnerText;

                TimeStampToken tst = new TimeStampToken();
                tst.Decode( Convert.FromBase64String( b64bytes ) );

                timeStamps.Add( new TimeStampValues( tst, GetRefsOnlyTimeStampBytesToBeStamped(), TimeStampType.CAdES_X_T2 ) );
            }

            return timeStamps;
        }

        private List<TimeStampValues> FindAllSignatureTimeStamps() {
            XmlNamespaceManager nsMgr = GetDefaultNSManager();
            // Unlike the other finders, this path stops at xades:SignatureTimeStamp. The Base64
            // decoded below is therefore the element's whole InnerText, which joins the text of
            // all its descendants.
            String tsExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp";

            XmlNodeList xmlTimeStamps = xmlNode.SelectNodes( tsExpr, nsMgr );

            List<TimeStampValues> timeStamps = new List<TimeStampValues>();
            foreach( XmlElement xmlTimeStamp in xmlTimeStamps ) {
                string b64bytes = ((XmlElement)xmlTimeStamp).InnerText;

                TimeStampToken tst = new TimeStampToken();
                tst.Decode( Convert.FromBase64String( b64bytes ) );

                timeStamps.Add( new TimeStampValues( tst, GetSignatureTimeStampBytesToBeStamped(), TimeStampType.Signature ) );
            }

            return timeStamps;
        }

        /// <summary>
        /// Scans GetTimeStamps(type), keeps the entries whose token type equals type, and returns
        /// the one with the greatest time. maxTime starts at DateTime.MinValue and the comparison
        /// is strictly greater, so equal times keep the earlier entry and an empty list gives null.
        /// </summary>
        private TimeStampValues getTimeStamp( TimeStampType type ) {
            DateTime maxTime = DateTime.MinValue;
            TimeStampValues lastTstValue = null;
            foreach( TimeStampValues tsTmp in GetTimeStamps( type ) ) {
                if( tsTmp.TimeStamp.Type == type ) {
                    if( ZalneRio.Utils.CompareDateTime( tsTmp.Time, maxTime ) > 0 )//en yeni timestamp
                    {
                        lastTstValue = tsTmp;
                        maxTime = tsTmp.Time;
                    }
                }
            }
            return lastTstValue;
        }

        private void InitializeAllTimeStamps() {
            // Fills timeStamps in this order: archive, SigAndRefs, RefsOnly, then signature
            // timestamps. Every finder decodes each token and rebuilds its covered bytes.
            timeStamps = new List<TimeStampValues>();

            timeStamps.AddRange( FindAllArchiveTimeStamps() );
            timeStamps.AddRange( FindAllSigAndRefsTimeStamps() );
            timeStamps.AddRange( FindAllRefsOnlyTimeStamps() );
            timeStamps.AddRange( FindAllSignatureTimeStamps() );
        }

        /// <summary>
        /// Builds one OcspResponsesID per xades:OCSPRef. Each OCSPRef needs DigestAlgAndValue, plus
        /// an OCSPIdentifier holding ProducedAt and ResponderID; a missing one ends in a
        /// NullReferenceException.
        /// </summary>
        private List<OcspResponsesID> FindAllOcspRefs( XmlNamespaceManager nsMgr ) {
            string ocspRefExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/"
                                 + "xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:OCSPRefs/"
                                 + "xades:OCSPRef";

            XmlNodeList xmlRefs = xmlNode.SelectNodes( ocspRefExpr, nsMgr );
            List<OcspResponsesID> ocspResponsIds = new List<OcspResponsesID>();
            foreach( XmlElement xmlRef in xmlRefs ) {
                XmlElement xmlDigestAlgAndValue = (XmlElement)xmlRef.SelectNodes( "./xades:DigestAlgAndValue", nsMgr ).Item( 0 );
                string xmlAlgUri = ((XmlElement)xmlDigestAlgAndValue.SelectNodes( "./ds:DigestMethod", nsMgr ).Item( 0 )).Attributes["Algorithm"].Value;
                // As elsewhere, only the two known digest URIs map to OIDs, and any other URI
                // leaves the OID empty.
                string algOid = "";
                if( xmlAlgUri.Equals( "http://www.w3.org/2000/09/xmldsig#sha1" ) ) {
                    algOid = CryptographicOids.SHA1;
                }
                if( xmlAlgUri.Equals( "http://www.w3.org/2001/04/xmlenc#sha256" ) ) {
                    algOid = CryptographicOids.SHA256;
                }

                string b64hashvalue = ((XmlElement)xmlDigestAlgAndValue.SelectNodes( "./ds:DigestValue", nsMgr ).Item( 0 )).InnerText;

                XmlElement xmlOCSPIdentifier = (XmlElement)xmlRef.SelectNodes( "./xades:OCSPIdentifier", nsMgr ).Item( 0 );
                XmlElement xmlProducedAt = (XmlElement)xmlOCSPIdentifier.SelectNodes( "./xades:ProducedAt", nsMgr ).Item( 0 );
                XmlElement xmlResponderId = (XmlElement)xmlOCSPIdentifier.SelectNodes( "./xades:ResponderID", nsMgr ).Item( 0 );
                XmlElement xmlResponderByName = (XmlElement)xmlResponderId.SelectNodes( "./xades:ByName", nsMgr ).Item( 0 );
                XmlElement xmlResponderByKey = (XmlElement)xmlResponderId.SelectNodes( "./xades:ByKey", nsMgr ).Item( 0 );



                OtherHashAlgAndValue otherHashAlgAndValue = new OtherHashAlgAndValue();
                otherHashAlgAndValue.HashAlgorithm.Algorithm.Value = algOid;
                otherHashAlgAndValue.HashValue.Octet = Convert.FromBase64String( b64hashvalue );

                OcspResponsesID ocspResp = new OcspResponsesID();
                ocspResp.OcspRepHash.SetValueAndType( otherHashAlgAndValue, 16 /* CHOICE_OtherHashAlgAndValue */);
                // The ProducedAt text is turned into DER GeneralizedTime bytes by
                // ParseFormattedDate before being decoded into the identifier.
                ocspResp.OcspIdentifier.ProducedAt.Decode( ParseFormattedDate( xmlProducedAt.InnerText ) );


                // ByName is used when both are present. Its text becomes a Name through
                // ParseIssuerField with choice 1. ByKey's Base64 bytes are instead decoded
                // directly as the whole ResponderID encoding.
                if( xmlResponderByName != null ) {
                    ocspResp.OcspIdentifier.OcspResponderID.SetValueAndType( ParseIssuerField( xmlResponderByName.InnerText ), 1 /* by name */ );
                } else if( xmlResponderByKey != null ) {
                    byte[] keyIdHash = Convert.FromBase64String( xmlResponderByKey.InnerText );
                    ocspResp.OcspIdentifier.OcspResponderID.Decode( keyIdHash );
                } else {
                    throw new Exception( "OCSPRef needs byKey or byName" );
                }

                ocspResponsIds.Add( ocspResp );
            }

            return ocspResponsIds;
        }

        /// <summary>
        /// Uses GetElementsByTagName, which matches descendants at any depth by local name and
        /// namespace, not only the direct children that the SelectNodes paths elsewhere match.
        /// </summary>
        private List<CrlValidatedID> FindAllCrlRefs( XmlNamespaceManager nsMgr ) {
            string crlRefExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/"
                                + "xades:UnsignedSignatureProperties/xades:CompleteRevocationRefs/xades:CRLRefs/"
                                + "xades:CRLRef";

            XmlNodeList xmlRefs = xmlNode.SelectNodes( crlRefExpr, nsMgr );
            List<CrlValidatedID> crlValidatetIds = new List<CrlValidatedID>();
            foreach( XmlElement xmlRef in xmlRefs ) {
                XmlElement xmlDigestAlgAndValue = (XmlElement)xmlRef.GetElementsByTagName( "DigestAlgAndValue", nsMgr.LookupNamespace( "xades" ) ).Item( 0 );
                string xmlAlgUri = ((XmlElement)xmlDigestAlgAndValue.GetElementsByTagName( "DigestMethod", nsMgr.LookupNamespace( "ds" ) ).Item( 0 )).Attributes["Algorithm"].Value;
                string algOid = "";
                if( xmlAlgUri.Equals( "http://www.w3.org/2000/09/xmldsig#sha1" ) ) {
                    algOid = CryptographicOids.SHA1;
                }
                if( xmlAlgUri.Equals( "http://www.w3.org/2001/04/xmlenc#sha256" ) ) {
                    algOid = CryptographicOids.SHA256;
                }

                string b64hashvalue = ((XmlElement)xmlDigestAlgAndValue.GetElementsByTagName( "DigestValue", nsMgr.LookupNamespace( "ds" ) ).Item( 0 )).InnerText;

                XmlElement xmlCrlIdentifier = (XmlElement)xmlRef.GetElementsByTagName( "CRLIdentifier", nsMgr.LookupNamespace( "xades" ) ).Item( 0 );
                XmlElement xmlIssuer = (XmlElement)xmlCrlIdentifier.GetElementsByTagName( "Issuer", nsMgr.LookupNamespace( "xades" ) ).Item( 0 );

                XmlElement xmlIssueTime = (XmlElement)xmlCrlIdentifier.GetElementsByTagName( "IssueTime", nsMgr.LookupNamespace( "xades" ) ).Item( 0 );
                XmlElement xmlNumber = (XmlElement)xmlCrlIdentifier.GetElementsByTagName( "Number", nsMgr.LookupNamespace( "xades" ) ).Item( 0 );



                OtherHashAlgAndValue otherHashAlgAndValue = new OtherHashAlgAndValue();
                otherHashAlgAndValue.HashAlgorithm.Algorithm.Value = algOid;
                otherHashAlgAndValue.HashValue.Octet = Convert.FromBase64String( b64hashvalue );


                CrlValidatedID crlValidatedId = new CrlValidatedID();
                crlValidatedId.CrlHash.SetValueAndType( otherHashAlgAndValue, 16 /*CHOICE_OtherHashAlgAndValue*/);
                // Number must be decimal text within Int32 range. Otherwise Convert.ToInt32 throws
                // a FormatException or an OverflowException.
                crlValidatedId.CrlIdentifier.CrlNumber.Value = Convert.ToInt32( xmlNumber.InnerText );
                // IssueTime is parsed with the current culture's format info, so which texts are
                // accepted can depend on the machine's culture settings.
                crlValidatedId.CrlIdentifier.CrlIssuedTime.Value = DateTime.Parse( xmlIssueTime.InnerText, DateTimeFormatInfo.CurrentInfo );

                crlValidatetIds.Add( crlValidatedId );
            }

            return crlValidatetIds;
        }

        /// <summary>
        /// Decodes every EncapsulatedCRLValue from both RevocationValues and
        /// TimeStampValidationData into a CertificateList, in document order.
        /// </summary>
        private List<CertificateList> FindAllCrlValues( XmlNamespaceManager nsMgr ) {
            String crlValueExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                  "xades:UnsignedSignatureProperties/xades:RevocationValues/xades:CRLValues/xades:EncapsulatedCRLValue";
            
            crlValueExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/" +
                          "xades:RevocationValues/xades:CRLValues/xades:EncapsulatedCRLValue";

      

            XmlNodeList xmlCrlValues = xmlNode.SelectNodes( crlValueExpr, nsMgr );

            List<CertificateList> crlValues = new List<CertificateList>();
            foreach( XmlElement xmlCrlValue in xmlCrlValues ) {
                string b64CrlValue = ((XmlElement)xmlCrlValue).InnerText;

                CertificateList x509Crl = new CertificateList();
                x509Crl.Decode( Convert.FromBase64String( b64CrlValue ) );
                crlValues.Add( x509Crl );
            }

            return crlValues;
        }

        /// <summary>
        /// Each value is a full OCSPResponse. Only the bytes inside ResponseBytes.Response are
        /// decoded as the BasicOCSPResponse that gets returned.
        /// </summary>
        private List<BasicOCSPResponse> FindAllOCSPValues( XmlNamespaceManager nsMgr ) {
            string ocspValueExpr = "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                   "xades:UnsignedSignatureProperties/xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";
            ocspValueExpr += "|./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/" +
                                 "xades:UnsignedSignatureProperties/xades141:TimeStampValidationData/" +
                          "xades:RevocationValues/xades:OCSPValues/xades:EncapsulatedOCSPValue";

            XmlNodeList xmlOCSPValues = xmlNode.SelectNodes( ocspValueExpr, nsMgr );


            List<BasicOCSPResponse> ocspValues = new List<BasicOCSPResponse>();
            foreach( XmlElement xmlOCSPValue in xmlOCSPValues ) {
                string b64OCSPValue = ((XmlElement)xmlOCSPValue).InnerText;

                OCSPResponse ocspResp = new OCSPResponse();
                ocspResp.Decode( Convert.FromBase64String( b64OCSPValue ) );

                BasicOCSPResponse basicOCSPResponse = new BasicOCSPResponse();
                basicOCSPResponse.Decode( ocspResp.ResponseBytes.Response.Octet );
                ocspValues.Add( basicOCSPResponse );
            }

            return ocspValues;
        }

        /// <summary>
        /// Returns true when the XPath selects at least one node. The null check covers a
        /// SelectNodes call that returns null.
        /// </summary>
        private bool nodeExists( XmlElement xmlElement, string xPath, XmlNamespaceManager nsMgr ) {
            XmlNodeList nodeList = xmlElement.SelectNodes( xPath, nsMgr );
            if( nodeList == null || nodeList.Count < 1 ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a new manager on each call, built on the owner document's NameTable. Every XPath
        /// in this class depends on the ds, xades and xades141 prefixes registered here, for
        /// XMLDSig and two XAdES namespace versions.
        /// </summary>
        private XmlNamespaceManager GetDefaultNSManager() {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager( xmlNode.OwnerDocument.NameTable ); ;
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsmgr.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            return nsmgr;
        }

        /// <summary>
        /// Splits a distinguished-name string on commas and adds members in reverse order. For
        /// example, "CN=A, O=B, C=US" adds C, then O, then CN. Each part must be KEY=VALUE with a
        /// key that GetNameType knows; a part without '=' fails on prt[1].
        /// </summary>
        private Name ParseIssuerField( String issuerText ) {
            NameBuilder nameBuilder = new NameBuilder();
            string[] parts = issuerText.Split( new char[] { ',' } );

            for( int i = parts.Length - 1; i >= 0; i-- ) {
                String[] prt = parts[i].Trim().Split( new char[] { '=' } );
                // Both the key and the value are trimmed, so spaces around the separators do not
                // matter.
                nameBuilder.AddMember( GetNameType( prt[0].Trim() ), prt[1].Trim() );
            }
            return nameBuilder.ToName();
        }

        /// <summary>
        /// Maps short attribute keys to NameType. Matching is case-sensitive, so "cn" is not
        /// accepted, and any unknown key throws.
        /// </summary>
        private NameType GetNameType( string str ) {
            switch( str ) {
                case "CN":
                    return NameType.COMMON_NAME;
                case "L":
                    return NameType.LOCALITY_NAME;
                case "ST":
                    return NameType.STATE_OR_PROVINCE_NAME;
                case "SERIALNUMBER":
                    return NameType.SERIAL_NUMBER;
                case "O":
                    return NameType.ORGANIZATION_NAME;
                case "T":
                    return NameType.TITLE;
                case "OU":
                    return NameType.ORGANIZATIONAL_UNIT_NAME;
                case "C":
                    return NameType.COUNTRY_NAME;
                case "STREET":
                    return NameType.STREET;

                default:
                    throw new Exception( "beklenmedik tip: " + str );
            }
        }

        /// <summary>
        /// Reparses a date string and returns DER GeneralizedTime bytes: the UTC time as 14 digits
        /// plus 'Z', preceded by a length and the GeneralizedTime tag. With a one-byte tag and
        /// length, the 15 characters give a 17-byte result.
        /// </summary>
        private byte[] ParseFormattedDate( string str ) {
            AsnGeneralizedTime time = new AsnGeneralizedTime();
            DateTime dt = DateTime.Parse( str, DateTimeFormatInfo.CurrentInfo );
            // Z is not a custom DateTime format specifier, so it is copied literally after the
            // digits.
            string generalizedtimeformatted = dt.ToUniversalTime().ToString( "yyyyMMddHHmmssZ" );
            List<byte> encoded = new List<byte>( Encoding.ASCII.GetBytes( generalizedtimeformatted ) );
            AsnLength lenght = new AsnLength( encoded.Count );
            // The length goes in front first and the tag is inserted before it afterwards, which
            // gives tag, length, content order.
            encoded.InsertRange( 0, lenght.Encode() );

            AsnTag tag = new AsnTag( AsnClass.UNIVERSAL, AsnStructure.PRIMITIVE, (int)UniversalTags.GeneralizedTime );
            encoded.InsertRange( 0, tag.Encode() );

            // Decoding the hand-built encoding and encoding it again passes the value through
            // AsnGeneralizedTime before it is returned.
            time.Decode( encoded.ToArray() );
            return time.Encode();

        }



        #endregion
    }
}
