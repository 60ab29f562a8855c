using System;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CalvoTec.XmlSigning.Api
{
	public class XmlMobileSignerEnveloping : XmlSignerEnveloping
	{
		private SignedXml signedXml;
		byte[] signedInfoBytes;

		/// <summary>
		/// Must run before getUnsignedSignatureElement or GetSignatureId, both of which use the
		/// signedXml created here.
		/// </summary>
		public byte[] calculateHash(XmlSigningParams xsp)
		{
			signedXml = new SignedXml();
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
			// Any digest other than SHA-1 gets RSA-SHA256, so the mobile signature must be RSA
			// over the same digest.
			signedXml.SignedInfo.SignatureMethod = xsp.DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1"
													   ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
													   : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			signedXml.Signature.Id = "SigId_" + Guid.NewGuid().ToString();

			addReferencedObjects(signedXml, xsp);
			if (xsp.AddSignedProperties)
				addSignedPropertiesReference(signedXml, xsp);

			XmlElement si = signedXml.SignedInfo.GetXml();
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(si.OwnerDocument.NameTable);
			nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

			// Only the first node, the SignedInfo element itself, is written out; the rest of the
			// selection goes unused.
			XmlNodeList nl = si.SelectNodes("descendant-or-self::node()|//@*", nsMgr);
			MemoryStream ms = new MemoryStream();
			XmlWriter xmlWriter = XmlWriter.Create(ms);
			nl[0].WriteTo(xmlWriter);
			xmlWriter.Flush();
			ms.Position = 0;

			XmlDsigC14NTransform trans = new XmlDsigC14NTransform();
			trans.LoadInput(ms);

			MemoryStream transformOutput = (MemoryStream)trans.GetOutput();

			// The canonical SignedInfo bytes, not their hash, are returned; the mobile side hashes
			// and signs them.
			signedInfoBytes = transformOutput.ToArray();
			return signedInfoBytes;
		}

		protected override XmlElement sign(XmlSigningParams xsp)
		{
			throw new InvalidOperationException("Do not use this method for mobile signing");
		}

		protected override XmlElement getUnsignedSignatureElement()
		{
            //mobile may work without an appended reference. Keyinfo is not neccessary for it to work in terms of the validation of the document
            //in any case, it de-serializes back to the signable document as a SignedXML therefore it can contain keyinfo as long as the
            //signed element can be loaded as a signedxml object. 
            //PLEASE ENSURE IT DOES. X509 certificate element and thumbprint does not need to be inside the keyinfo element
            //BUT Value has be inside the X509Data element.

            XmlDocument x = new XmlDocument();
			XmlElement kiElement = x.CreateElement("KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
			x.AppendChild(kiElement);

			XmlElement x509Data = x.CreateElement("X509Data", "http://www.w3.org/2000/09/xmldsig#");
			kiElement.AppendChild(x509Data);

			XmlElement x509CertificateElement = x.CreateElement("X509Certificate", "http://www.w3.org/2000/09/xmldsig#");
			x509Data.AppendChild(x509CertificateElement);

			// An X509Data with an empty X509Certificate placeholder is loaded so that the KeyInfo
			// still parses back as SignedXml.
			signedXml.Signature.KeyInfo.LoadXml((XmlElement) x509Data.SelectNodes("./self::node()")[0]);
			// An empty signature value is required, since GetXml throws when SignatureValue is
			// null.
			signedXml.Signature.SignatureValue = new byte[0]; // empty signature value for unsigned signature
			
			return signedXml.Signature.GetXml();
		}

		public override string GetSignatureId()
		{
			return signedXml.Signature.Id;
		}
	}
}
