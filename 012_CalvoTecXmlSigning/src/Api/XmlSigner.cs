/*
 * Signs an XmlDocument with an enveloped XML-DSig signature, and verifies signed documents.
 * Callers get a concrete signer from Create, which picks the subclass by SigningMode. They may
 * register nodes with AddTbsNode and set a holder element, then call Sign. Sign runs the
 * subclass's sign() and afterwards gives the SignatureValue an Id. Subclasses turn the registered
 * nodes into references through createSignedXml and buildReferences, can add XAdES
 * QualifyingProperties built from the signing certificate, and append the result with
 * addSignature. The static CheckSignature overloads load an existing Signature element, and on
 * older runtimes they first register rsa-sha256 with CryptoConfig.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Welvirex.CryptoHW;
using ZalneRio;
using BelmeTo;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using System.Collections;
using System.Security.Cryptography;


namespace CalvoTec.XmlSigning.Api
{
    public abstract class XmlSigner
    {
        protected XmlDocument xmlDocument;
        protected XmlSigningParams parameters;
        /// <summary>
        /// Holds the nodes registered through AddTbsNode, in call order. createSignedXml passes
        /// each one to the SignedXmlProxy, and buildReferences makes one Reference per entry,
        /// filling in IdValue where it was empty.
        /// </summary>
        protected List<TbsNodeInfo> xNodeInfos;

        /// <summary>
        /// The ds:Signature is appended under this element, and addSignatureValueId searches it. It
        /// defaults to the document root and can be redirected with SetSignatureHolderElement.
        /// </summary>
        public XmlElement SignatureHolderElement { get; set; }
        /// <summary>
        /// Holds a fresh GUID-based value per signer instance, SigId_ followed by a GUID. It serves
        /// as the Signature Id and the QualifyingProperties Target, and it forms part of the
        /// SignedProperties and SignatureValue Ids, so those elements refer to each other.
        /// </summary>
        public string SignatureId { get; set; }
        public string CanonicalizationMethod { get; set; }

        public XmlSigner(XmlDocument xmlDocument, XmlSigningParams parameters)
        {
            this.xNodeInfos = new List<TbsNodeInfo>();
            this.parameters = parameters;
            this.xmlDocument = xmlDocument;
            this.SignatureId = "SigId_" + Guid.NewGuid().ToString();
            // The default is inclusive Canonical XML 1.0 without comments; XmlStoreSigner copies
            // this value into SignedInfo.
            this.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            this.SignatureHolderElement = xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Each signing mode implements this. addSignatureValueId only finds a Signature that it
        /// appended directly under SignatureHolderElement.
        /// </summary>
        protected abstract void sign();

        /// <summary>
        /// The Id step runs only after sign() returns, because ds:SignatureValue exists only once
        /// the signature has been appended. If nothing was appended, the second step does nothing.
        /// </summary>
        public virtual void Sign()
        {
            sign();
            addSignatureValueId();
        }

        /// <summary>
        /// Uses the first element the node info selects. An empty or null selection throws instead
        /// of keeping the previous holder.
        /// </summary>
        public void SetSignatureHolderElement(XmlNodeInfo nodeInfo)
        {
            XmlElement[] elements = nodeInfo.SelectFrom(xmlDocument);
            if (elements == null || elements.Length == 0)
            {
                throw new CryptographicException("Signature holder element not found!");
            }
            this.SignatureHolderElement = elements[0];
        }

        /// <summary>
        /// In this overload chain, each shorter form passes String.Empty for the missing parts.
        /// AddTbsNode("Body") therefore records Name "Body" with an empty Namespace, IdValue and
        /// IdNamespace, and buildReferences then locates the element and gives it an Id.
        /// </summary>
        public void AddTbsNode(string nodeName, params Transform[] transforms)
        {
            this.AddTbsNode(nodeName, String.Empty, transforms);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace, params Transform[] transforms)
        {
            this.AddTbsNode(nodeName, nodeNamespace, String.Empty, transforms);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace, 
            string idValue, params Transform[] transforms)
        {
            this.AddTbsNode(nodeName, nodeNamespace, idValue, String.Empty, transforms);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace,
            string idValue, string idNamespace, params Transform[] transforms)
        {
            TbsNodeInfo nodeInfo = new TbsNodeInfo();
            nodeInfo.Name = nodeName;
            nodeInfo.Namespace = nodeNamespace;
            nodeInfo.IdValue = idValue;
            nodeInfo.IdNamespace = idNamespace;
            // The transforms are added to this node's Reference in the given order; an empty
            // params array adds none.
            nodeInfo.Transforms.AddRange(transforms);
            this.xNodeInfos.Add(nodeInfo);
        }

        /// <summary>
        /// Wraps the XAdES QualifyingProperties in a ds:Object and adds a Reference to its
        /// SignedProperties. It has to run before the signature is computed so that this reference
        /// becomes part of SignedInfo.
        /// </summary>
        protected virtual void addQualifyingProperties(SignedXmlProxy signedXml)
        {
            XmlElement sigHolderNode = SignatureHolderElement;
            if (sigHolderNode == null)
            {
                throw new CryptographicException("QualifyingProperties cannot be added unless SignatureHolderNode is specified!");
            }

            XmlElement qualifyingPropertiesNode = buildQualifyingProperties();

            DataObject dataObject = new DataObject();
            dataObject.Data =
                qualifyingPropertiesNode.SelectNodes("./self::node()");

            signedXml.AddObject(dataObject);

            Signature sigProps = signedXml.Signature;
            // An empty SignatureValue lets GetXml serialize the unsigned Signature; GetXml throws
            // while the value is null.
            sigProps.SignatureValue = new byte[0];
            XmlElement qp = signedXml.GetXml();

            XmlNode importedNode =
            xmlDocument.ImportNode(qp, true);

            // The temporary append puts the Signature and its Object into xmlDocument, giving the
            // #SignedProperties_ reference a target while addSignedPropertiesRef hashes against
            // xmlDocument. The element is removed right after, so only addSignature adds the final
            // Signature.
            sigHolderNode.AppendChild(importedNode);

            addSignedPropertiesRef(signedXml);

            sigHolderNode.RemoveChild(importedNode);
        }

        /// <summary>
        /// signing is passed straight to SignedXmlProxy. Every registered node info is handed over
        /// before any reference is built.
        /// </summary>
        protected virtual SignedXmlProxy createSignedXml(bool signing)
        {
            SignedXmlProxy signedXml = new SignedXmlProxy(xmlDocument, signing);
            foreach (TbsNodeInfo nodeInfo in this.xNodeInfos)
            {
                signedXml.AddNodeInfo(nodeInfo);
            }
            return signedXml;
        }

        protected virtual void buildReferences(SignedXmlProxy signedXml)
        {
            ReferenceProxy reference = null;

            // With no registered nodes the whole document is signed. That means one Reference with
            // an empty Uri and the enveloped-signature transform, which keeps the Signature itself
            // out of the digest.
            if (this.xNodeInfos.Count == 0)
            {
                reference = new ReferenceProxy();
                reference.DigestMethod = parameters.DigestMethod;
                reference.Uri = String.Empty;
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.SignedXml = signedXml;
                reference.UpdateHashValue(this.xmlDocument);
                signedXml.AddReference(reference.Reference);
                return;
            }

            XmlElement[] elements = null;
            XmlElement element = null;
            XmlAttribute attribute = null;
            foreach (TbsNodeInfo nodeInfo in this.xNodeInfos)
            {
                // The first pass gives every node without an IdValue an Id, so the second pass can
                // point at it with a #Id Uri. Only the first matching element is used, and no
                // match throws.
                if (String.IsNullOrEmpty(nodeInfo.IdValue))
                {
                    elements = nodeInfo.SelectFrom(signedXml.Document);
                    if (elements == null || elements.Length == 0)
                    {
                        throw new CryptographicException("To be signed node not found in xml document!");
                    }
                    element = elements[0];
                    // The existing id, Id and ID attributes are tried in that order and reused.
                    // Only if all three are absent is a new Id added, in IdNamespace when one is
                    // given, with a value such as SignedNodeId_ followed by a GUID.
                    attribute = element.Attributes["id"];
                    if (attribute == null)
                    {
                        attribute = element.Attributes["Id"];
                        if (attribute == null)
                        {
                            attribute = element.Attributes["ID"];
                            if (attribute == null)
                            {
                                if (String.IsNullOrEmpty(nodeInfo.IdNamespace))
                                {
                                    attribute = signedXml.Document.CreateAttribute("Id");
                                }
                                else
                                {
                                    attribute = signedXml.Document.CreateAttribute("Id", nodeInfo.IdNamespace);
                                }
                                attribute.Value = "SignedNodeId_" + Guid.NewGuid().ToString();
                                element.Attributes.Append(attribute);
                            }
                        }
                    }
                    // Writing back into nodeInfo changes the registered entry, so a later call
                    // finds IdValue set and skips the lookup.
                    nodeInfo.IdValue = attribute.Value;
                }
            }

            foreach (TbsNodeInfo nodeInfo in this.xNodeInfos)
            {
                reference = new ReferenceProxy();
                reference.DigestMethod = parameters.DigestMethod;
                // An empty IdValue gives an empty Uri, meaning the whole document. Otherwise
                // IdValue abc gives the Uri #abc.
                reference.Uri = (nodeInfo.IdValue == String.Empty) ? 
                    String.Empty : "#" + nodeInfo.IdValue;

                // A node named SignatureValue has its reference Type marked as a counter-signed
                // signature.
                if (nodeInfo.Name == "SignatureValue")
                {
                    reference.Type =
                    "http://uri.etsi.org/01903#CounterSignedSignature";  
                }

                foreach (Transform trans in nodeInfo.Transforms)
                {
                    reference.AddTransform(trans);
                }

                reference.SignedXml = signedXml;
                reference.UpdateHashValue(this.xmlDocument);
                signedXml.AddReference(reference.Reference);
            }
        }

        protected virtual void addSignature(Signature signature)
        {
            //Get the Xml representation of the signature and save	
            //it to an XmlElement object.	
            XmlElement xmlDigitalSignature = signature.GetXml();
            // The ds prefix is set on the Signature element before import.
            if (parameters.AddPrefix)
            {
                xmlDigitalSignature.Prefix = "ds";
            }

            // Signature.GetXml builds the element in its own XmlDocument, so the element has to be
            // imported before it can be appended here.
            xmlDigitalSignature =
            this.xmlDocument.ImportNode(xmlDigitalSignature, true) as XmlElement;
            //Append the element to the XML document.
            this.SignatureHolderElement.AppendChild(xmlDigitalSignature);
        }

        /// <summary>
        /// Builds the XAdES 1.3.2 tree in xmlDocument without attaching it: QualifyingProperties,
        /// then SignedProperties, then SignedSignatureProperties with SigningTime,
        /// SigningCertificate and an optional SignerRole. Certificate data comes from the getCert*
        /// helpers, which fall back to the explicit parameters when SigningCertificate is null.
        /// </summary>
        protected XmlElement buildQualifyingProperties()
        {
            // This manager only supplies prefixes to getPrefix; with AddPrefix off, every element
            // is created without a prefix.
            XmlNamespaceManager nsmgr21 = new XmlNamespaceManager(this.xmlDocument.NameTable);
            nsmgr21.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr21.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

            XmlElement qualifyingProperties = this.xmlDocument.CreateElement(
               getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");

            // Attribute: Qualifyingproperties/Target
            XmlAttribute attTarget = this.xmlDocument.CreateAttribute("Target");
            // Target points back at the ds:Signature Id, and the SignedProperties Id set below is
            // the one addSignedPropertiesRef references.
            attTarget.Value = "#" + this.SignatureId;
            qualifyingProperties.Attributes.Append(attTarget);

            XmlElement signedProperties = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
            XmlAttribute attSignedProperties = this.xmlDocument.CreateAttribute("Id");
            attSignedProperties.Value = "SignedProperties_" + this.SignatureId;
            signedProperties.Attributes.Append(attSignedProperties);
            qualifyingProperties.AppendChild(signedProperties);

            XmlElement signedSignatureProperties = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
            signedProperties.AppendChild(signedSignatureProperties);

            XmlElement signingTime = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
            // Written in the round-trip format of the UTC time, ending in Z.
            signingTime.InnerText = DateTime.UtcNow.ToString("o");
            signedSignatureProperties.AppendChild(signingTime);

            XmlElement signingCertificate = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
            signedSignatureProperties.AppendChild(signingCertificate);

            XmlElement cert = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "Cert", "http://uri.etsi.org/01903/v1.3.2#");
            signingCertificate.AppendChild(cert);

            XmlElement certDigest = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
            cert.AppendChild(certDigest);

            XmlElement digestMethod = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://www.w3.org/2000/09/xmldsig#"),
                "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
            XmlAttribute attdigestMethod = this.xmlDocument.CreateAttribute("Algorithm");
            // The declared algorithm follows how DigestValue is made. With a certificate object
            // the hash uses DigestMethod; otherwise the supplied SigningCertificateSha1Hash is
            // copied, so SHA-1 is declared.
            attdigestMethod.Value = (parameters.SigningCertificate != null) ?
                parameters.DigestMethod : SignedXml.XmlDsigSHA1Url;
            digestMethod.Attributes.Append(attdigestMethod);
            certDigest.AppendChild(digestMethod);

            XmlElement digestValue = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://www.w3.org/2000/09/xmldsig#"),
                "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
            digestValue.InnerText = getCertDigest();
            certDigest.AppendChild(digestValue);

            XmlElement issuerSerial = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
                "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
            cert.AppendChild(issuerSerial);

            XmlElement issuerName = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://www.w3.org/2000/09/xmldsig#"),
                "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
            issuerName.InnerText = getCertIssuerDN();
            issuerSerial.AppendChild(issuerName);

            XmlElement serialNumber = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://www.w3.org/2000/09/xmldsig#"),
                "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
            serialNumber.InnerText = getCertSerial();
            issuerSerial.AppendChild(serialNumber);

            // SignerRole is written only for a non-empty ClaimedRole, and it comes after
            // SigningCertificate.
            if (!String.IsNullOrEmpty(parameters.ClaimedRole))
            {
                XmlElement signerRole = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
               "SignerRole", "http://uri.etsi.org/01903/v1.3.2#");

                signedSignatureProperties.AppendChild(signerRole);

                XmlElement claimedRoles = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
               "ClaimedRoles", "http://uri.etsi.org/01903/v1.3.2#");

                signerRole.AppendChild(claimedRoles);

                XmlElement claimedRole = this.xmlDocument.CreateElement(getPrefix(nsmgr21, "http://uri.etsi.org/01903/v1.3.2#"),
               "ClaimedRole", "http://uri.etsi.org/01903/v1.3.2#");

                claimedRole.InnerText = parameters.ClaimedRole;

                claimedRoles.AppendChild(claimedRole);
            }

            return qualifyingProperties;
        }

        /// <summary>
        /// Returns the serial in decimal from the certificate object when one is set; otherwise it
        /// returns SigningCertificateSerialNumber unchanged.
        /// </summary>
        protected string getCertSerial()
        {
            if (parameters.SigningCertificate != null)
            {
                return getCertSerial(parameters.SigningCertificate);
            }
            return parameters.SigningCertificateSerialNumber;
        }

        protected string getCertIssuerDN()
        {
            if (parameters.SigningCertificate != null)
            {
                return parameters.SigningCertificate.IssuerX500Name;
            }
            return parameters.SigningCertificateIssuerDN;
        }

        /// <summary>
        /// Returns Base64 of the hash over the certificate's RawData, or of the supplied SHA-1 hash
        /// when no certificate object is set.
        /// </summary>
        protected string getCertDigest()
        {
            if (parameters.SigningCertificate != null)
            {
                return Convert.ToBase64String(
                    this.createDigestor().ComputeHash(parameters.SigningCertificate.RawData));
            }
            return Convert.ToBase64String(
                parameters.SigningCertificateSha1Hash);
        }

        /// <summary>
        /// CryptoConfig returns null for a DigestMethod name it does not map, and in that case
        /// getCertDigest cannot hash.
        /// </summary>
        protected HashAlgorithm createDigestor()
        {
            return CryptoConfig.CreateFromName(parameters.DigestMethod) as HashAlgorithm;
        }

        protected void addSignedPropertiesRef(SignedXmlProxy signedXml)
        {
            ReferenceProxy reference = new ReferenceProxy();
            reference.DigestMethod = parameters.DigestMethod;
            // Must equal the Id that buildQualifyingProperties gives SignedProperties, which is
            // SignedProperties_ followed by SignatureId.
            reference.Uri = "#SignedProperties_" + this.SignatureId;
            reference.Type = "http://uri.etsi.org/01903#SignedProperties";
            reference.SignedXml = signedXml;
            reference.UpdateHashValue(this.xmlDocument);
            signedXml.AddReference(reference.Reference);
        }

        protected string getCertSerial(CertificateInfo certificateInfo)
        {
            // The serial's octets are read as a big-endian two's-complement number, so bytes 01 00
            // give "256".
            Org.BouncyCastle.Math.BigInteger asnBigInt = new BigInteger(
                ((AsnBigInteger)certificateInfo.ToAsnCertificate().TbsCertificate.SerialNumber).OctetString);

            return asnBigInt.ToString(10);
        }

        /// <summary>
        /// Gives the SignatureValue directly under SignatureHolderElement the Id SignatureValue_
        /// followed by SignatureId. This is the element that a SignatureValue node in
        /// buildReferences can then point at.
        /// </summary>
        protected void addSignatureValueId()
        {

            XmlNamespaceManager nsmgr21 = new XmlNamespaceManager(this.xmlDocument.NameTable);
            nsmgr21.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            XmlNode sigValueNode = this.SignatureHolderElement.
                SelectSingleNode("./ds:Signature/ds:SignatureValue", nsmgr21);
            // A cancelled mobile signature adds no Signature element.
            if (sigValueNode == null) return;

            XmlAttribute attSigValue = this.xmlDocument.CreateAttribute("Id");
            attSigValue.Value = "SignatureValue_" + this.SignatureId;
            sigValueNode.Attributes.Append(attSigValue);
        }

        /// <summary>
        /// A new XmlSigningParams leaves SigningMode at 0, which matches no member because Store
        /// starts at 1. Create then throws "Invalid SigningMode: 0".
        /// </summary>
        public static XmlSigner Create(XmlDocument xmlDocument, XmlSigningParams parameters)
        {
            if (parameters.SigningMode == SigningMode.Device)
            {
                return new XmlDeviceSigner(xmlDocument, parameters);
            }
            else if (parameters.SigningMode == SigningMode.Store)
            {
                return new XmlStoreSigner(xmlDocument, parameters);
            }
			else if (parameters.SigningMode == SigningMode.Mobile)
			{
				return new XmlMobileSigner(xmlDocument, parameters);
			}
            else
            {
                throw new Exception("Invalid SigningMode: " + parameters.SigningMode.ToString());
            }
        }

        /// <summary>
        /// Verifies the first ds:Signature anywhere in the document, in document order. A document
        /// without one returns false.
        /// </summary>
        public static bool CheckSignature(XmlDocument signedXmlDocument, params XmlNodeInfo[] xNodeInfos)
        {
            XmlNamespaceManager nsmgr21 = new XmlNamespaceManager(signedXmlDocument.NameTable);
            nsmgr21.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");
            XmlElement signatureElement =
            signedXmlDocument.SelectSingleNode("//xmldsig:Signature", nsmgr21) as XmlElement;
            if (signatureElement == null)
            {
                return false;
            }
            return XmlSigner.CheckSignature(signatureElement, xNodeInfos);
        }

        /// <summary>
        /// Loads the element into a non-signing SignedXmlProxy with the given node infos, then
        /// checks it against the supplied certificate.
        /// </summary>
        public static bool CheckSignature(XmlElement signatureElement,
            X509Certificate2 cert, params XmlNodeInfo[] xNodeInfos)
        {
            SignedXmlProxy signedXml = new SignedXmlProxy(signatureElement, false);
            foreach (XmlNodeInfo xNodeInfo in xNodeInfos)
            {
                signedXml.AddNodeInfo(xNodeInfo);
            }
            signedXml.LoadXml(signatureElement);
            XmlSigner.ensureAlgorithms();
            bool result = signedXml.CheckSignature(cert, true);
            return result;
        }

        /// <summary>
        /// Only the first node info's IdNamespace is passed on; later entries are not read.
        /// </summary>
        public static bool CheckSignature(XmlElement signatureElement, params XmlNodeInfo[] xNodeInfos)
        {
            WelvirexSignedXml signedXml = 
                new WelvirexSignedXml(signatureElement.OwnerDocument);

            if (xNodeInfos != null && xNodeInfos.Length > 0)
            {
                signedXml.IdElementNamespace = xNodeInfos[0].IdNamespace;
            }
            
            signedXml.LoadXml(signatureElement);
            XmlSigner.ensureAlgorithms();
            return signedXml.CheckSignature();
        }

        /// <summary>
        /// Set once registration is done. On .NET 5 and later it stays false, so the version check
        /// repeats on each call.
        /// </summary>
        static bool algorithmsEnsured = false;
        private static void ensureAlgorithms()
        {
            if (algorithmsEnsured)
            {
                return;
            }

            // .NET 5 and later know rsa-sha256 themselves, and their tables no longer take the
            // description (its key type RSACryptoServiceProvider does not resolve by bare name).
            if (Environment.Version.Major >= 5)
            {
                return;
            }

            // Runtimes whose version string starts with 4.0 are read here as holding
            // CryptoConfig's private name and OID tables as generic dictionaries; the else branch
            // reads them as Hashtable. Both branches reach the tables by reflection on non-public
            // static properties.
            if (Environment.Version.ToString().StartsWith("4.0"))
            { 
                Dictionary<string, object> defaultNameHT = null;
                Dictionary<string, string> defaultOidHT = null;
                Type t = typeof(CryptoConfig);

                defaultNameHT = t.GetProperty("DefaultNameHT",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                    .GetValue(null, null) as Dictionary<string, object>;

                defaultOidHT = t.GetProperty("DefaultOidHT",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                    .GetValue(null, null) as Dictionary<string, string>;
                
                // Maps the rsa-sha256 signature URI to the description type so that SignedXml can
                // resolve it, and maps that type's full name to an OID string. Each entry is added
                // only when missing, so repeated calls hit no duplicate keys.
                if (!defaultNameHT.ContainsKey("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
                {
                    defaultNameHT.Add("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", typeof(RsaSha256SignatureDecription));
                }

                if (!defaultOidHT.ContainsKey(typeof(RsaSha256SignatureDecription).FullName))
                {
                    defaultOidHT.Add(typeof(RsaSha256SignatureDecription).FullName, "1.2.840.113549.1.1.11");
                }
            }
            else
            {
                Hashtable defaultNameHT = null;
                Hashtable defaultOidHT = null;

                Type t = typeof(CryptoConfig);

                defaultNameHT = t.GetProperty("DefaultNameHT",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                    .GetValue(null, null) as Hashtable;

                defaultOidHT = t.GetProperty("DefaultOidHT",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                    .GetValue(null, null) as Hashtable;

                // In this branch the OID entry is added together with the name entry, and only
                // when the URI is not yet mapped.
                if (!defaultNameHT.ContainsKey("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
                {
                    defaultNameHT.Add("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", typeof(RsaSha256SignatureDecription));
                    defaultOidHT.Add(typeof(RsaSha256SignatureDecription).FullName, "1.2.840.113549.1.1.11");
                }
            }

            algorithmsEnsured = true;
        }

        /// <summary>
        /// Returns the prefix bound to uri in nsmgr when AddPrefix is set. Otherwise it returns
        /// null, which CreateElement treats as no prefix.
        /// </summary>
        private string getPrefix(XmlNamespaceManager nsmgr, string uri)
        {
            if (this.parameters.AddPrefix)
            {
                return nsmgr.LookupPrefix(uri);
            }
            return null;
        }
    }
}
