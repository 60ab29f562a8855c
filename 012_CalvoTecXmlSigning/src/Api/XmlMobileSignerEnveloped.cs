/*
 * Prepares an enveloped signature whose value is computed elsewhere. calculateHash builds the
 * SignedXml with references, copies the root's prefixed namespaces onto SignedInfo and returns its
 * C14N bytes, which are not a hash. getUnsignedSignatureElement then produces the signature with
 * an empty value and an empty X509Certificate. That signature can be found by the Id from
 * GetSignatureId, which is the Id buildXmlSignature looks for.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CalvoTec.XmlSigning.Api
{
    public class XmlMobileSignerEnveloped : XmlSignerEnveloped
    {
        private SignedXml signedXml;
        private byte[] signedInfoBytes;

        public XmlMobileSignerEnveloped()
        {
          
        }

        public byte[] calculateHash(XmlSigningParams xsp)
        {
            // SignedXml has no document here; SignedInfo is serialized on its own.
            signedXml = new SignedXml();
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            // Every digest other than SHA-1 maps to rsa-sha256, so for example a SHA-512 digest
            // still gets rsa-sha256.
            signedXml.SignedInfo.SignatureMethod = xsp.DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1"
                ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
                : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            signedXml.Signature.Id = "SigId_" + Guid.NewGuid();

            addReferencedObjects(signedXml, xsp);

            // Without AddSignedProperties, no SignedProperties reference is added and only the
            // referenced objects are signed.
            if (xsp.AddSignedProperties)
                addSignedPropertiesReference(signedXml, xsp);

            XmlElement sigInfoElm = signedXml.SignedInfo.GetXml();
            // The signature goes under the document root, so SignedInfo is canonicalized there with
            // the root's prefixed namespace declarations in scope; they are copied on here so the
            // bytes signed now are the bytes a verifier canonicalizes.
            foreach (XmlAttribute attribute in parentDocument.DocumentElement.Attributes)
            {
                if (attribute.Name.StartsWith("xmlns") && attribute.Name != "xmlns")
                {
                    var xmlns = sigInfoElm.OwnerDocument.CreateAttribute(attribute.Name);
                    xmlns.Value = attribute.Value;
                    sigInfoElm.Attributes.Append(xmlns);
                }
            }
            var nsm = new XmlNamespaceManager(sigInfoElm.OwnerDocument.NameTable);
            nsm.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            // nodeSet[0] is SignedInfo itself, so the whole element is written below, including
            // the namespace declarations just added.
            XmlNodeList nodeSet = sigInfoElm.SelectNodes("descendant-or-self::node()|//@*", nsm);

            var ms = new MemoryStream();
            var xmlWriter = XmlWriter.Create(ms);
            nodeSet[0].WriteTo(xmlWriter);
            xmlWriter.Flush();
            // The stream is rewound so the transform reads it from the start.
            ms.Position = 0;

            var canon = new XmlDsigC14NTransform();
            canon.LoadInput(ms);
            var output = canon.GetOutput();
            // The cast relies on GetOutput returning a MemoryStream.
            signedInfoBytes = ((MemoryStream) output).ToArray();
            return signedInfoBytes;
        }


        protected override XmlElement sign(XmlSigningParams xsp)
        {
            // Enveloped mobile signing goes through calculateHash and getUnsignedSignatureElement
            // instead.
            throw new InvalidOperationException("Do not use this method for mobile signature");
        }

        /// <summary>
        /// Uses the signedXml from calculateHash, so that method must run first.
        /// </summary>
        protected override XmlElement getUnsignedSignatureElement()
        {
            var doc = new XmlDocument();
            var keyInfoElm = doc.CreateElement("KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            doc.AppendChild(keyInfoElm);
            var x509Data = doc.CreateElement("X509Data", "http://www.w3.org/2000/09/xmldsig#");
            keyInfoElm.AppendChild(x509Data);
            var signingCert = doc.CreateElement("X509Certificate", "http://www.w3.org/2000/09/xmldsig#");
            x509Data.AppendChild(signingCert);
            // The X509Certificate element is created empty.
            signedXml.Signature.KeyInfo.LoadXml((XmlElement) x509Data.SelectNodes("./self::node()")[0]);
            // The empty SignatureValue is an element that buildXmlSignature locates and fills
            // later.
            signedXml.Signature.SignatureValue = new byte[0];
            return signedXml.Signature.GetXml();
        }

        public override string GetSignatureId()
        {
            // This is the GUID-based Id set in calculateHash and searched for by
            // buildXmlSignature.
            return signedXml.Signature.Id;
        }
    }
}
