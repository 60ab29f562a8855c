/*
 * Produces an enveloping XAdES-style signature whose SignedInfo is signed by a hardware device
 * signer. sign uses the base class to add references, then canonicalizes SignedInfo by hand,
 * digests it, passes the digest to the device and attaches the value and key info. This signer has
 * no signature id and no unsigned form.
 */
using System;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using ZalneRio;
using Welvirex.CryptoHW.XmlSigning;

namespace CalvoTec.XmlSigning.Api
{
	public class XmlDeviceSignerEnveloping : XmlSignerEnveloping
	{
		public XmlDeviceSignerEnveloping()
		{
		}

		protected override XmlElement sign(XmlSigningParams xsp)
		{
			ISignatureProvider signer =
				new XmlDeviceSignFactory(xsp.Device).GetInstance(xsp.SigningCertificate, xsp.DigestMethod);

			SignedXml signedXml = new SignedXml();
			signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigCanonicalizationUrl;

			string digest = xsp.DigestMethod ?? "";
			// RSA signers get a URI matching the digest: a digest ending in #sha384 gives
			// rsa-sha384, while an unknown or null digest gives rsa-sha256. Other signers get
			// dsa-sha256 only for #sha256, and dsa-sha1 otherwise.
			if (signer is XmlRsaSigner)
				signedXml.SignedInfo.SignatureMethod = digest == "http://www.w3.org/2000/09/xmldsig#sha1"
														   ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
														   : digest.EndsWith("#sha512") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"
														   : digest.EndsWith("#sha384") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"
														   : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			else
				signedXml.SignedInfo.SignatureMethod = digest.EndsWith("#sha256") ? "http://www.w3.org/2009/xmldsig11#dsa-sha256" : "http://www.w3.org/2000/09/xmldsig#dsa-sha1";

			signedXml.Signature.Id = "SigId_" + Guid.NewGuid().ToString();

			addReferencedObjects(signedXml, xsp);
			// Must follow the Id assignment, since the qualifying properties' Target and ids are
			// built from Signature.Id. Both references must be in SignedInfo before it is
			// serialized below.
			addSignedPropertiesReference(signedXml, xsp);

			//*************************************************************************
			// Canonicalize SignedInfo and sign it
			//*************************************************************************
			XmlElement si = signedXml.SignedInfo.GetXml();
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(si.OwnerDocument.NameTable);
			nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

			XmlNodeList nl = si.SelectNodes("descendant-or-self::node()|//@*", nsMgr);
			MemoryStream ms = new MemoryStream();
			XmlWriter xmlWriter = XmlWriter.Create(ms);
			nl[0].WriteTo(xmlWriter);
			xmlWriter.Flush();
			ms.Position = 0;

			XmlDsigC14NTransform trans = new XmlDsigC14NTransform();
			trans.LoadInput(ms);

			MemoryStream transformOutput = (MemoryStream)trans.GetOutput();

			// The device receives the digest of the canonical SignedInfo, not its bytes.
			byte[] sig = signer.Sign(trans.GetDigestedOutput(createDigestor(xsp.DigestMethod)));

			signedXml.Signature.SignatureValue = sig;

			// Added after signing because KeyInfo lies outside SignedInfo and is not covered by
			// the signature value.
			addKeyInfo(signedXml, xsp.SigningCertificate.RawData, xsp.AddOnlyOasisTokenReference);

			return signedXml.Signature.GetXml();
		}

        public override string GetSignatureId() { return ""; }

		protected override XmlElement getUnsignedSignatureElement() { return null; }
	}
}
