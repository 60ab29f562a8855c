/*
 * Base for signers that carry the signed data inside the signature. Documents are queued with
 * AddDocument, and Sign runs the subclass's sign method and then copies the result into a new
 * document. Protected helpers build the parts a subclass assembles: KeyInfo from a certificate, a
 * XAdES QualifyingProperties object with a Reference to its SignedProperties, and one base64
 * Object with a Reference for each queued document. The digests of these References are computed
 * here from a canonicalized copy of each object. The certificate digest, issuer and serial come
 * from the certificate when the parameters carry one, and otherwise from precomputed values in the
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;

using BelmeTo;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using CalvoTec;

namespace CalvoTec.XmlSigning.Api
{
    public abstract class XmlSignerEnveloping
    {
        /// <summary>
        /// Filled by AddDocument in call order; addReferencedObjects turns each entry into an
        /// Object and a Reference in that same order.
        /// </summary>
        protected List<DocumentEmbedInfo> embedDocuments = new List<DocumentEmbedInfo>();

        public XmlSignerEnveloping()
        {
        }

        public void AddDocument(string inputFile, bool embed)
        {
            // The file path doubles as the reference id.
            AddDocument(File.ReadAllBytes(inputFile), embed, inputFile);
        }

        public void AddDocument(byte[] inputBytes, bool embed, string refId)
        {
            embedDocuments.Add(new DocumentEmbedInfo(inputBytes, embed, refId));
        }

        public XmlElement Sign(XmlSigningParams xsp)
        {
            // A null from the subclass is returned as null instead of being reformatted.
            XmlElement xmlElement = this.sign(xsp);
            if (xmlElement == null)
            {
                return null;
            }
            return reformatSignatureElement(xmlElement);
        }

        protected abstract XmlElement sign(XmlSigningParams xsp);

        public abstract String GetSignatureId();

        /// <summary>
        /// The certificate is parsed from its raw bytes; in the non-OASIS branch its public key is
        /// written as an RSAKeyValue, followed by an X509Data clause holding the certificate.
        /// </summary>
        protected virtual void addKeyInfo(SignedXml signedXml, byte[] rawCertBytes, bool isOasis)
        {
            X509Certificate2 cert = new X509Certificate2(rawCertBytes);

            if (isOasis)
            {
                SecurityTokenReferenceKeyInfoClause securityTokenReference = new SecurityTokenReferenceKeyInfoClause();
                securityTokenReference.AddCertificate(cert);
                signedXml.Signature.KeyInfo.AddClause(securityTokenReference);
            }
            else
            {
                // Add declared key info
                RSAKeyValue key = new RSAKeyValue();
                key.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
                signedXml.Signature.KeyInfo.AddClause(key);

                // Add signing certificate
                KeyInfoX509Data keyInf = new KeyInfoX509Data();
                keyInf.AddCertificate(cert);
                signedXml.Signature.KeyInfo.AddClause(keyInf);
            }
        }

        /// <summary>
        /// Signature.Id must be set before this runs, because the Target, the SignedProperties Id,
        /// the Object Id and the Reference Uri are all built from it; with Id S1 they become #S1,
        /// SignedProperties_S1, Object_S1 and #SignedProperties_S1.
        /// </summary>
        protected virtual void addSignedPropertiesReference(SignedXml signedXml, XmlSigningParams xsp)
        {
            // Create XAdES SignedPropterties
            XmlDocument xDoc = new XmlDocument();
            XmlElement xQualifyingProperties = xDoc.CreateElement("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
            xQualifyingProperties.SetAttribute("Target", "#" + signedXml.Signature.Id);
            xDoc.AppendChild(xQualifyingProperties);

            XmlElement xSignedProperties = xDoc.CreateElement("SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
            xSignedProperties.SetAttribute("Id", "SignedProperties_" + signedXml.Signature.Id);
            xQualifyingProperties.AppendChild(xSignedProperties);

            XmlElement xSignedSignatureProperties = xDoc.CreateElement("SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
            xSignedProperties.AppendChild(xSignedSignatureProperties);

            // SigningTime
            XmlElement xSigningTime = xDoc.CreateElement("SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
            // Local time with milliseconds and the UTC offset, written with the invariant culture
            // and quoted separators so the text does not depend on the machine's culture.
            xSigningTime.InnerText = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffzzz", CultureInfo.InvariantCulture);
            xSignedSignatureProperties.AppendChild(xSigningTime);

            // SigningCertificate
            XmlElement xSigningCertificate = xDoc.CreateElement("SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
            xSignedSignatureProperties.AppendChild(xSigningCertificate);

            XmlElement xCert = xDoc.CreateElement("Cert", "http://uri.etsi.org/01903/v1.3.2#");
            xSigningCertificate.AppendChild(xCert);

            XmlElement xCertDigest = xDoc.CreateElement("CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
            xCert.AppendChild(xCertDigest);

            XmlElement xDigestMethod = xDoc.CreateElement("DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
            xDigestMethod.SetAttribute("Algorithm", (xsp.SigningCertificate != null) ?
                xsp.DigestMethod : SignedXml.XmlDsigSHA1Url);
            xCertDigest.AppendChild(xDigestMethod);

            XmlElement doXDigestValue = xDoc.CreateElement("DigestValue", "http://www.w3.org/2000/09/xmldsig#");
            doXDigestValue.InnerText = getCertDigest(xsp);
            xCertDigest.AppendChild(doXDigestValue);

            XmlElement xIssuerSerial = xDoc.CreateElement("IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
            xCert.AppendChild(xIssuerSerial);

            XmlElement xX509IssuerName = xDoc.CreateElement("X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
            xX509IssuerName.InnerText = getCertIssuerDN(xsp);
            xIssuerSerial.AppendChild(xX509IssuerName);

            XmlElement xX509SerialNumber = xDoc.CreateElement("X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
            xX509SerialNumber.InnerText = getCertSerial(xsp);
            xIssuerSerial.AppendChild(xX509SerialNumber);

            if (!String.IsNullOrEmpty(xsp.ClaimedRole))
            {
                // SignerRole
                XmlElement xSignerRole = xDoc.CreateElement("SignerRole", "http://uri.etsi.org/01903/v1.3.2#");
                xSignedSignatureProperties.AppendChild(xSignerRole);

                XmlElement xClaimedRoles = xDoc.CreateElement("ClaimedRoles", "http://uri.etsi.org/01903/v1.3.2#");
                xSignerRole.AppendChild(xClaimedRoles);

                XmlElement xClaimedRole = xDoc.CreateElement("ClaimedRole", "http://uri.etsi.org/01903/v1.3.2#");
                xClaimedRole.InnerText = xsp.ClaimedRole;
                xClaimedRoles.AppendChild(xClaimedRole);
            }

            // ReferencedObjects
            DataObject dataObject = new DataObject();
            dataObject.Id = "Object_" + signedXml.Signature.Id;
            // Selecting self wraps the single element in an XmlNodeList, which is the type
            // DataObject.Data takes.
            dataObject.Data = xQualifyingProperties.SelectNodes("./self::node()");
            signedXml.AddObject(dataObject);

            XmlNamespaceManager nsMgr = new XmlNamespaceManager(dataObject.GetXml().OwnerDocument.NameTable);
            nsMgr.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            // The first node of this union in document order is the SignedProperties element
            // itself, and only that node is serialized below, so the digest covers the
            // SignedProperties element with its whole subtree.
            XmlNodeList xNodeList = dataObject.GetXml().SelectNodes("./xades:QualifyingProperties/xades:SignedProperties/descendant-or-self::node()|"
                                                                   + "./xades:QualifyingProperties/xades:SignedProperties//@*", nsMgr);

            // The element is written to a stream and read back by the C14N transform, so it is
            // canonicalized as a standalone fragment.
            MemoryStream memoryStream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(memoryStream);
            xNodeList[0].WriteTo(xmlWriter);
            xmlWriter.Flush();
            memoryStream.Position = 0L;

            XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();
            c14nTransform.LoadInput(memoryStream);

            // add Reference
            Reference reference = new Reference();
            reference.Type = "http://uri.etsi.org/01903#SignedProperties";
            reference.Uri = "#SignedProperties_" + signedXml.Signature.Id;
            reference.DigestMethod = xsp.DigestMethod;
            reference.DigestValue = c14nTransform.GetDigestedOutput(createDigestor(xsp.DigestMethod));
            signedXml.AddReference(reference);
        }

        protected virtual void addReferencedObjects(SignedXml signedXml, XmlSigningParams xsp)
        {
            // This document only creates the text nodes; each node is then placed into its own
            // Object.
            XmlDocument xmlDocument = new XmlDocument();

            // Add embedded objects
            foreach (var embedInfo in embedDocuments)
            {
                DataObject dataObject = new DataObject();
                // The id follows the current reference count, so ids stay distinct as each pass
                // adds one Reference; with one Reference already present, two documents get
                // Object-Id-1 and Object-Id-2.
                dataObject.Id = "Object-Id-" + signedXml.SignedInfo.References.Count;
                dataObject.Encoding = "http://www.w3.org/2000/09/xmldsig#base64";
                // The bytes are stored as base64 text, which the Encoding above declares.
                dataObject.Data = xmlDocument.CreateTextNode(Convert.ToBase64String(embedInfo.InputData)).SelectNodes("./self::node()");
                signedXml.AddObject(dataObject);

                XmlNamespaceManager ns = new XmlNamespaceManager(dataObject.GetXml().OwnerDocument.NameTable);
                ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
                // Only the first node, the Object element itself, is used below, so the digest
                // covers the whole Object element, including its Id and Encoding attributes.
                XmlNodeList nodeList = dataObject.GetXml().SelectNodes("descendant-or-self::node()|"
                                                                      + "//@*", ns);

                MemoryStream memoryStream = new MemoryStream();
                XmlWriter xmlWriter = XmlWriter.Create(memoryStream);
                nodeList[0].WriteTo(xmlWriter);
                xmlWriter.Flush();
                memoryStream.Position = 0L;

                XmlDsigC14NTransform c14nTransform = new XmlDsigC14NTransform();
                c14nTransform.LoadInput(memoryStream);

                // Add Reference
                Reference reference = new Reference();
                reference.Uri = "#" + dataObject.Id;
                reference.DigestMethod = xsp.DigestMethod;
                reference.DigestValue = c14nTransform.GetDigestedOutput(createDigestor(xsp.DigestMethod));
                signedXml.AddReference(reference);
            }
        }

        protected virtual HashAlgorithm createDigestor(String digestMethod)
        {
            // CryptoConfig.CreateFromName returns null for an algorithm name it does not know, and
            // the cast passes that null on to the caller, whose hashing call then fails.
            return (HashAlgorithm)CryptoConfig.CreateFromName(digestMethod);
        }

        /// <summary>
        /// Without a certificate, the precomputed SHA-1 hash is used as is, and the CertDigest
        /// DigestMethod then names SHA-1.
        /// </summary>
        protected virtual string getCertDigest(XmlSigningParams xsp)
        {
            if (xsp.SigningCertificate != null)
            {
                // The configured digest method is applied to the certificate's raw bytes, and the
                // result is base64-encoded.
                return Convert.ToBase64String(createDigestor(xsp.DigestMethod).ComputeHash(xsp.SigningCertificate.RawData));
            }
            else
            {
                return Convert.ToBase64String(xsp.SigningCertificateSha1Hash);
            }
        }

        protected virtual string getCertIssuerDN(XmlSigningParams xsp)
        {
            if (xsp.SigningCertificate != null)
            {
                return xsp.SigningCertificate.IssuerX500Name;
            }
            else
            {
                return xsp.SigningCertificateIssuerDN;
            }
        }

        protected virtual string getCertSerial(XmlSigningParams xsp)
        {
            if (xsp.SigningCertificate != null)
            {
                // The serial's bytes are read by BouncyCastle's BigInteger as a signed big-endian
                // number and written in decimal; for example, the bytes 01 00 give 256.
                AsnBigInteger serialNumberAsn = (AsnBigInteger)xsp.SigningCertificate.ToAsnCertificate().TbsCertificate.SerialNumber;
                BigInteger serialNumber = new BigInteger(serialNumberAsn.OctetString);
                return serialNumber.ToString(10);
            }
            else
            {
                return xsp.SigningCertificateSerialNumber;
            }
        }

        /// <summary>
        /// Serializing and reloading copies the element into a new document with whitespace kept as
        /// written, so the returned element no longer belongs to the document it was built in.
        /// </summary>
        private XmlElement reformatSignatureElement(XmlElement origElement)
        {
            // Reformat Signature element
            MemoryStream memoryStream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(memoryStream);
            origElement.WriteTo(xmlWriter);
            xmlWriter.Flush();
            memoryStream.Position = 0L;

            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(memoryStream);

            return doc.DocumentElement;
        }

        public XmlDocument GetUnsignedSignatureElement()
        {
            // Runs the same reformatting as Sign, but returns the whole new document rather than
            // its root element.
            XmlElement origElement = this.getUnsignedSignatureElement();

            return reformatSignatureElement(origElement).OwnerDocument;
        }

        protected abstract XmlElement getUnsignedSignatureElement();
    }
}
