/*
 * Produces an enveloped signature whose value comes from a device signer built by
 * XmlDeviceSignFactory. It builds SignedXml, chooses a SignatureMethod from the signer type and
 * digest, and adds references through the base-class helpers. It then canonicalizes a standalone
 * copy of SignedInfo, digests it and has the device sign that digest. Because GetSignatureId
 * returns empty and getUnsignedSignatureElement returns null, this class does not provide an
 * unsigned element for a two-step flow.
 */
using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using Welvirex.CryptoHW.XmlSigning;

namespace CalvoTec.XmlSigning.Api
{
    public class XmlDeviceSignerEnveloped : XmlSignerEnveloped
    {
        public XmlDeviceSignerEnveloped()
        {
            
        }
        protected override XmlElement sign(XmlSigningParams xsp)
        {
            var factory = new XmlDeviceSignFactory(xsp.Device);
            // The signer depends on both the certificate and the digest method, and its runtime
            // type drives the SignatureMethod below.
            var signer = factory.GetInstance(xsp.SigningCertificate, xsp.DigestMethod);

            var signedXml = new SignedXml(parentDocument);
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            // RSA signers follow the digest (SHA-1, SHA-384, SHA-512, else SHA-256); any other
            // signer type gets DSA-SHA256 for a SHA-256 digest, else DSA-SHA1.
            string digest = xsp.DigestMethod ?? "";
            // For example, a null DigestMethod becomes "" and gives rsa-sha256 for an RSA signer,
            // while a SHA-512 digest with a non-RSA signer gives dsa-sha1.
            signedXml.SignedInfo.SignatureMethod = (signer is XmlRsaSigner)
                ? digest == "http://www.w3.org/2000/09/xmldsig#sha1"
                    ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
                    : digest.EndsWith("#sha512") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"
                    : digest.EndsWith("#sha384") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"
                    : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"
                : digest.EndsWith("#sha256") ? "http://www.w3.org/2009/xmldsig11#dsa-sha256" : "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
            // A fresh GUID makes every call's signature Id unique.
            signedXml.Signature.Id = "SigId_" + Guid.NewGuid();

            // The references must exist before SignedInfo is serialized below, because GetXml
            // captures its state at that moment.
            addReferencedObjects(signedXml, xsp);
            addSignedPropertiesReference(signedXml, xsp);

            XmlElement sigInfoElm = signedXml.SignedInfo.GetXml();

            XmlDocument signedInfoDoc = null;

            // Only SignedInfo is signed, so it is copied into a small document whatever
            // MinimizeLargeXMLFiles says: canonicalizing the whole parent document here would sign
            // the wrong bytes.
            {
                signedInfoDoc = new XmlDocument();
                signedInfoDoc.RemoveAll();
                var importedSigninfo = signedInfoDoc.ImportNode(sigInfoElm, true);
                foreach (XmlAttribute attribute in parentDocument.DocumentElement.Attributes)
                {
                    // Only prefixed declarations are copied; the default xmlns of the root is
                    // skipped.
                    if (attribute.Name.StartsWith("xmlns") && attribute.Name != "xmlns")
                    {
                        var xmlns = signedInfoDoc.CreateAttribute(attribute.Name);
                        xmlns.Value = attribute.Value;
                        importedSigninfo.Attributes.Append(xmlns);
                    }
                }
                signedInfoDoc.AppendChild(importedSigninfo);
            }

            var transform = new XmlDsigC14NTransform();
            transform.LoadInput(signedInfoDoc);
            // The digest is computed here, so the device receives a hash of the canonical
            // SignedInfo rather than the raw bytes.
            var inputBytes = transform.GetDigestedOutput(createDigestor(xsp.DigestMethod));

            byte[] signatureValue = signer.Sign(inputBytes);
            signedXml.Signature.SignatureValue = signatureValue;
            // KeyInfo is added after signing, which is possible because KeyInfo lies outside
            // SignedInfo and is not covered by the signature value.
            addKeyInfo(signedXml, xsp.SigningCertificate.RawData, xsp.AddOnlyOasisTokenReference);
            return signedXml.Signature.GetXml();
        }

        public override string GetSignatureId()
        {
            return "";
        }

        protected override XmlElement getUnsignedSignatureElement()
        {
            return null;
        }
    }
}
