using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using ZalneRio.Config;

namespace CalvoTec.XmlSigning.Api
{
	/// <summary> Specifies the parameters that will be signed / validated</summary>
	public abstract class XmlSignerEnveloped
	{
		/// <summary>
		/// Must be set through SetDocument before SetSignatureHolderElement, Sign or any reference
		/// building, since every lookup and import runs against it.
		/// </summary>
		protected XmlDocument parentDocument;
		public XmlElement SignatureHolderElement { get; set; }

		/// <summary>
		/// Filled by AddDocument; nothing in this class reads it when building references or
		/// signing.
		/// </summary>
		protected List<DocumentEmbedInfo> embedDocuments = new List<DocumentEmbedInfo>();
		/// <summary>
		/// Each entry becomes one Reference in SignedInfo, in the order added; addReferencedObjects
		/// may overwrite IdValue on entries that name a node.
		/// </summary>
		protected List<TbsNodeInfo> xNodeInfos = new List<TbsNodeInfo>();

		#region Constructors 
		public XmlSignerEnveloped() { }
		#endregion

		#region Properties and Indexers 
		// Xml document whose related nodes will be referenced in the signature
		public void SetDocument(XmlDocument xmlDoc)
		{
			parentDocument = xmlDoc;
		}

		// Indicates that a file binded in the signature will be copied nearby the signature element
		public void AddDocument(string inputFile, bool embed)
		{
			// The file path doubles as the reference id, so two calls with the same path give
			// entries with the same id.
			AddDocument(File.ReadAllBytes(inputFile), embed, inputFile);
		}

		public void AddDocument(byte[] inputBytes, bool embed, string refId)
		{
			embedDocuments.Add(new DocumentEmbedInfo(inputBytes, embed, refId));
		}

		/// <summary> Adds node to be signed by given name
		///  * <P>Transforms a list of Transform elements that identify a series of processing steps that converted the referenced data into
		///  * the canonicalized octets that were actually digested. The Transforms are applied
		///  * in the order in which they are listed in the {@link #getTransforms transforms} list.
		///  * </P>
		///  * <P>
		///  * <P>
		///  * <P>If there are no transforms specified by applications, the actual <b>DigestValue</b> of signature will differ from
		///  * the value that MS XML Security computes. Because of above fact, it is recommended that application should
		///  * always specify appropriate canonicalization transform when it needs to sign or verify a node.</P></param>
		///  * @param nodeName <CODE>String nodeName</CODE> of a node to be signed
		/// </summary>
		/// <param name="transforms">list of Transform elements that identify a series of processing steps that converted the
		/// referenced data into the canonicalized octets that were actually digested.</param>
		public void AddTbsNode(string nodeName, params Transform[] transforms)
		{
			AddTbsNode(nodeName, string.Empty, transforms);
		}

		public void AddTbsNode(string nodeName, string nodeNamespace, params Transform[] transforms)
		{
			AddTbsNode(nodeName, nodeNamespace, string.Empty, transforms);
		}

		//    * Adds node to be signed by given name, nodeValue
		public void AddTbsNode(string nodeName, string nodeNamespace, string idValue, params Transform[] transforms)
		{
			AddTbsNode(nodeName, nodeNamespace, idValue, string.Empty, transforms);
		}

		public void AddTbsNode(string nodeName, string nodeNamespace, string idValue, string idNamespace,
			params Transform[] transforms)
		{
			// An empty Name means the entry targets the document element, found by its Id, ID or
			// id attribute, or by a generated one.
			TbsNodeInfo nodeInfo = new TbsNodeInfo()
			{
				Name = nodeName,
				Namespace = nodeNamespace,
				IdValue = idValue,
				IdNamespace = idNamespace
			};
			nodeInfo.Transforms.AddRange(transforms);

			xNodeInfos.Add(nodeInfo);
		}

		public void SetSignatureHolderElement(XmlNodeInfo nodeInfo)
		{
			// Only the first match is used when the selector finds several elements.
			XmlElement[] sigHolderArr = nodeInfo.SelectFrom(parentDocument);
			if (sigHolderArr == null || sigHolderArr.Length == 0)
				throw new CryptographicException("Signature holder element not found!");

			SignatureHolderElement = sigHolderArr[0];
		}
		#endregion

		#region Public Methods
		/// <summary> Signs document with the given certificate. and returns signature element</summary>
		/// <param name="xsp">The signing parameters</param>
		/// <returns>Signature element appended to the signature holder element</returns>
		public XmlElement Sign(XmlSigningParams xsp)
		{
			XmlElement sigEl = sign(xsp);
			// Subclasses return null when they build no signature element, and then nothing is
			// appended to the holder.
			if (sigEl == null) return null; // that is unsigned signature, it did not return any element

			// The signature is built in a separate document, so it must be imported before it can
			// be appended to the holder.
			XmlElement sigElement = (XmlElement)parentDocument.ImportNode(sigEl, true);
			this.SignatureHolderElement.AppendChild(sigElement);

			return sigElement;
		}

		protected virtual void addKeyInfo(SignedXml signedXml, byte[] rawCertBytes, bool isOasis)
		{
			X509Certificate2 cert = new X509Certificate2(rawCertBytes);
			// Without the OASIS option KeyInfo carries both the RSA public key and the
			// certificate; the RSA cast means a non-RSA certificate cannot take this branch.
			if (!isOasis)
			{
				RSAKeyValue keyInfo = new RSAKeyValue();
				keyInfo.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
				signedXml.Signature.KeyInfo.AddClause(keyInfo);

				KeyInfoX509Data keyData = new KeyInfoX509Data();
				keyData.AddCertificate(cert);
				signedXml.Signature.KeyInfo.AddClause(keyData);
			}
			else
			{
				SecurityTokenReferenceKeyInfoClause keyData = new SecurityTokenReferenceKeyInfoClause();
				keyData.AddCertificate(cert);
				signedXml.Signature.KeyInfo.AddClause(keyData);
			}
		}

		protected virtual void addSignedPropertiesReference(SignedXml signedXml, XmlSigningParams xsp)
		{
			//*************************************************************************
			// QualifyingProperties
			//*************************************************************************
			// add Qualifying properties under the new document
			XmlDocument xmlQPdoc = new XmlDocument();
			XmlElement qpElement = xmlQPdoc.CreateElement("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
			// Target points at the signature as a same-document reference ("#" + id), so
			// Signature.Id must be set before this method runs.
			qpElement.SetAttribute("Target", "#" + signedXml.Signature.Id);
			xmlQPdoc.AppendChild(qpElement);

			//*************************************************************************
			// SignedProperties
			//*************************************************************************
			XmlElement spElement = xmlQPdoc.CreateElement("SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
			spElement.SetAttribute("Id", "SignedProperties_" + signedXml.Signature.Id);
			qpElement.AppendChild(spElement);

			// SignedSignatureProperties
			XmlElement sspElement = xmlQPdoc.CreateElement("SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
			spElement.AppendChild(sspElement);

			// SigningTime
			XmlElement stElement = xmlQPdoc.CreateElement("SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
			// Local time with its UTC offset, for example 2024-03-05T14:07:09.123+03:00; the
			// literal quotes keep the separators fixed whatever the current culture's date and
			// time separators are.
			stElement.InnerText = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffzzz", CultureInfo.CurrentCulture);
			sspElement.AppendChild(stElement);

			XmlElement scElement = xmlQPdoc.CreateElement("SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
			sspElement.AppendChild(scElement);

			XmlElement certElement = xmlQPdoc.CreateElement("Cert", "http://uri.etsi.org/01903/v1.3.2#");
			scElement.AppendChild(certElement);

			XmlElement cdElement = xmlQPdoc.CreateElement("CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
			certElement.AppendChild(cdElement);

			XmlElement dmElement = xmlQPdoc.CreateElement("DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
			dmElement.SetAttribute("Algorithm", xsp.SigningCertificate != null ? xsp.DigestMethod : SignedXml.XmlDsigSHA1Url);
			cdElement.AppendChild(dmElement);

			XmlElement dvElement = xmlQPdoc.CreateElement("DigestValue", "http://www.w3.org/2000/09/xmldsig#");
			// With a certificate the digest uses xsp.DigestMethod; without one the stored SHA-1
			// hash is written and the DigestMethod element names SHA-1.
			dvElement.InnerText = getCertDigest(xsp);
			cdElement.AppendChild(dvElement);

			XmlElement isElement = xmlQPdoc.CreateElement("IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
			certElement.AppendChild(isElement);

			XmlElement xinElement = xmlQPdoc.CreateElement("X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
			xinElement.InnerText = getCertIssuerDN(xsp);
			isElement.AppendChild(xinElement);

			XmlElement xsnElement = xmlQPdoc.CreateElement("X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
			xsnElement.InnerText = getCertSerial(xsp);
			isElement.AppendChild(xsnElement);

			// SignerRole is written only for a non-empty role and is placed after
			// SigningCertificate.
			if (!string.IsNullOrEmpty(xsp.ClaimedRole))
			{
				XmlElement srElement = xmlQPdoc.CreateElement("SignerRole", "http://uri.etsi.org/01903/v1.3.2#");
				sspElement.AppendChild(srElement);

				XmlElement croElement = xmlQPdoc.CreateElement("ClaimedRoles", "http://uri.etsi.org/01903/v1.3.2#");
				srElement.AppendChild(croElement);

				XmlElement crElement = xmlQPdoc.CreateElement("ClaimedRole", "http://uri.etsi.org/01903/v1.3.2#");
				crElement.InnerText = xsp.ClaimedRole;
				croElement.AppendChild(crElement);
			}

			//*************************************************************************
			// Create a new DataObject for the Influenced Document and Qualifying Properties, Add the
			// DataObject To the XMLDigitalSignature object
			//*************************************************************************
			DataObject dataObject = new DataObject();
			dataObject.Id = "Object_" + signedXml.Signature.Id;
			// The self::node() query turns the single element into the XmlNodeList that
			// DataObject.Data expects.
			dataObject.Data = qpElement.SelectNodes("./self::node()");
			signedXml.AddObject(dataObject);

			//*************************************************************************
			// Add new reference to Qualifying Properties
			//*************************************************************************
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(dataObject.GetXml().OwnerDocument.NameTable);
			nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
			nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

			// Important EDM application note:
			//
			// SignedProperties Element to calculate the Signed property digest, we call xmldocument.getelementbyid to find the signed property element and take the hash on top of that
			// here's the problem. If the signed properties element contains ns prefixed elements, its very likely that the enveloping signature can use it's namespace as well if no prefix is used in Xmldsig and may lay those ns defs to other elemnts.
			// In that case getElementbyId cant find the signedProperties element bcz of the namespaces. Therefore we must create a temporary document, move the signedProp node there with NS's define
			// and then get the element by id from that temporary document.

			XmlDocument xmlDocID = null;
			// The signed properties are rebuilt in their own document with the root's prefixed
			// namespace declarations, so their canonical form and digest do not depend on the
			// large parent document. This is done whatever MinimizeLargeXMLFiles says: the
			// reference names SignedProperties, so a digest of the whole parent would not verify.
			{
				xmlDocID = new XmlDocument();
				xmlDocID.RemoveAll();
				XmlNode sp = xmlDocID.ImportNode(
					dataObject.GetXml().SelectSingleNode("./xades:QualifyingProperties/xades:SignedProperties", nsMgr), true);
				
				foreach (XmlAttribute xa in parentDocument.DocumentElement.Attributes)
				{
					// Only prefixed declarations are copied; the default xmlns declaration is
					// skipped.
					if (xa.Name.StartsWith("xmlns") && xa.Name != "xmlns")
					{
						XmlAttribute copy = xmlDocID.CreateAttribute(xa.Name);
						copy.Value = xa.Value;
						sp.Attributes.Append(copy);
					}
				}

				xmlDocID.AppendChild(sp);
			}

			XmlDsigC14NTransform t1 = new XmlDsigC14NTransform();
			t1.LoadInput(xmlDocID);
			Reference spRef = new Reference();
			spRef.Id = "SignedPropertiesReference_" + signedXml.Signature.Id;
			// Must match the Id set on SignedProperties above, or a verifier cannot resolve this
			// reference.
			spRef.Uri = "#SignedProperties_" + signedXml.Signature.Id;
			spRef.Type = "http://uri.etsi.org/01903#SignedProperties";
			spRef.DigestMethod = xsp.DigestMethod;
			// The digest is computed here and set directly, so SignedXml does not resolve the Uri
			// itself.
			spRef.DigestValue = t1.GetDigestedOutput(createDigestor(xsp.DigestMethod));
			signedXml.AddReference(spRef);
		}

		protected virtual void addReferencedObjects(SignedXml signedXml, XmlSigningParams xsp)
		{
			foreach (TbsNodeInfo xmlNodeInfo in xNodeInfos)
			{
				// Named entries are located by local name, or by name within the given namespace;
				// only the first match is used.
				if (!string.IsNullOrEmpty(xmlNodeInfo.Name))
				{
					XmlElement refObjNode = null;
					if (string.IsNullOrEmpty(xmlNodeInfo.Namespace))
					{
						refObjNode = (XmlElement)parentDocument.DocumentElement.SelectSingleNode("//" + xmlNodeInfo.Name);
					}
					else
					{
						XmlNamespaceManager nsMgr = new XmlNamespaceManager(parentDocument.NameTable);
						nsMgr.AddNamespace("ns1", xmlNodeInfo.Namespace);
						refObjNode = (XmlElement)parentDocument.DocumentElement.SelectSingleNode("//ns1:" + xmlNodeInfo.Name, nsMgr);
					}

					if (refObjNode == null)
					{
						throw new Exception("Could Not Find Node To Be Signed: " + xmlNodeInfo.Name);
					}

					// An existing id attribute is reused in the order Id, ID, id, and a GUID-based
					// Id is added only when none has a value, which changes the document being
					// signed.
					if (refObjNode.Attributes["Id"] != null && !string.IsNullOrEmpty(refObjNode.Attributes["Id"].Value))
					{
						xmlNodeInfo.IdValue = refObjNode.Attributes["Id"].Value;
					}
					else if (refObjNode.Attributes["ID"] != null && !string.IsNullOrEmpty(refObjNode.Attributes["ID"].Value))
					{
						xmlNodeInfo.IdValue = refObjNode.Attributes["ID"].Value;
					}
					else if (refObjNode.Attributes["id"] != null && !string.IsNullOrEmpty(refObjNode.Attributes["id"].Value))
					{
						xmlNodeInfo.IdValue = refObjNode.Attributes["id"].Value;
					}
					else
					{
						string id = "SignedNode_" + Guid.NewGuid().ToString();
						refObjNode.SetAttribute("Id", id);
						xmlNodeInfo.IdValue = id;
					}
				}
				else if (string.IsNullOrEmpty(xmlNodeInfo.IdValue) || xmlNodeInfo.IdValue.Equals("#"))
				{
					if (parentDocument.DocumentElement.Attributes["Id"] != null &&
					    !string.IsNullOrEmpty(parentDocument.DocumentElement.Attributes["Id"].Value))
					{
						xmlNodeInfo.IdValue = parentDocument.DocumentElement.Attributes["Id"].Value;
					}
					else if (parentDocument.DocumentElement.Attributes["ID"] != null &&
					         !string.IsNullOrEmpty(parentDocument.DocumentElement.Attributes["ID"].Value))
					{
						xmlNodeInfo.IdValue = parentDocument.DocumentElement.Attributes["ID"].Value;
					}
					else if (parentDocument.DocumentElement.Attributes["id"] != null &&
					         !string.IsNullOrEmpty(parentDocument.DocumentElement.Attributes["id"].Value))
					{
						xmlNodeInfo.IdValue = parentDocument.DocumentElement.Attributes["id"].Value;
					}
					else
					{
						// Without AddIdForRoot IdValue can stay empty, and the reference then uses
						// the empty Uri that means the whole document.
						if (xsp.AddIdForRoot)
						{
							string id = "SignedNode_" + Guid.NewGuid().ToString();
							parentDocument.DocumentElement.SetAttribute("Id", id);
							xmlNodeInfo.IdValue = id;
						}
					}
				}
			}

			foreach (TbsNodeInfo xmlNodeInfo in xNodeInfos)
			{
				XmlNamespaceManager nsMgr = new XmlNamespaceManager(parentDocument.NameTable);
				nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
				nsMgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

				Reference xmlReference = new Reference();
				// When AddIdForRoot is false every reference gets an empty Uri and the whole
				// document element is digested, whatever the entry named.
				if (xsp.AddIdForRoot)
					xmlReference.Uri = "#" + xmlNodeInfo.IdValue;
				else
					xmlReference.Uri = "";
				xmlReference.DigestMethod = xsp.DigestMethod;

				foreach (Transform trn in xmlNodeInfo.Transforms)
				{
					xmlReference.AddTransform(trn);
				}

				// Only the id-based or root fallback of this result is used below; named entries
				// already have an IdValue at this point, so it is always replaced when one is set.
				String xPathStr = PrepareXPathString(xmlNodeInfo, nsMgr);
				
				if (!string.IsNullOrEmpty(xmlNodeInfo.IdValue))
				{
					if (string.IsNullOrEmpty(xmlNodeInfo.IdNamespace))
					{
						// The id value is pasted into the XPath unescaped, so an id containing an
						// apostrophe breaks the query.
						xPathStr = "//*[@Id='" + xmlNodeInfo.IdValue + "']|//*[@id='" + xmlNodeInfo.IdValue + "']|//*[@ID='" +
						           xmlNodeInfo.IdValue + "']";
					}
					else
					{
						nsMgr.AddNamespace("ns1", xmlNodeInfo.IdNamespace);
						xPathStr = "//*[@ns1:Id='" + xmlNodeInfo.IdValue + "']|//*[@ns1:id='" + xmlNodeInfo.IdValue + "']|//*[@ns1:ID='" +
						           xmlNodeInfo.IdValue + "']";
					}
				}

				XmlNode refObjNode = null;
				if (xsp.AddIdForRoot)
					refObjNode = parentDocument.DocumentElement.SelectSingleNode(xPathStr, nsMgr);
				else
					refObjNode = parentDocument.DocumentElement;

				if (refObjNode == null)
				{
					throw new Exception("Could Not Find Referenced Node: " + xmlNodeInfo.IdValue);
				}

				XmlDocument xmlReferenceDoc = new XmlDocument();
				xmlReferenceDoc.RemoveAll();
				XmlNode n1 = xmlReferenceDoc.ImportNode(refObjNode,true);

				// add the document element's prefixed namespace declarations to the referenced node
				foreach (XmlAttribute xa in refObjNode.OwnerDocument.DocumentElement.Attributes)
				{
					if (xa.Name.StartsWith("xmlns") && xa.Name != "xmlns")
					{
						XmlAttribute copy = xmlReferenceDoc.CreateAttribute(xa.Name);
						copy.Value = xa.Value;
						n1.Attributes.Append(copy);
					}
				}

				xmlReferenceDoc.AppendChild(n1);
				// if any signed transformations, remove the signature element before using the node in digestion
				if (xmlNodeInfo.Transforms != null && xmlNodeInfo.Transforms.Count > 0)
				{
					XmlNode sigNode = xmlReferenceDoc.SelectSingleNode("//ds:Signature", nsMgr);
					if (sigNode != null)
						sigNode.ParentNode.RemoveChild(sigNode);
				}

				XmlDsigC14NTransform t1 = new XmlDsigC14NTransform();
				t1.LoadInput(xmlReferenceDoc);

				// The digest always comes from inclusive C14N of the detached copy; the
				// reference's transforms are listed but not run here.
				xmlReference.DigestValue = t1.GetDigestedOutput(createDigestor(xsp.DigestMethod));
				signedXml.AddReference(xmlReference);
			}
		}

        #region refactor
		private string PrepareXPathString(XmlNodeInfo tbsNodeInfo, XmlNamespaceManager nsMgr)
		{
			XmlNamespaceManager nsMgr2 = new XmlNamespaceManager(parentDocument.NameTable);
			nsMgr2.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
			nsMgr2.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

			string xPathStr = "";
			// True only when IdValue is empty, so with no id and no name the whole document is
			// selected.
			if (string.IsNullOrEmpty(tbsNodeInfo.IdValue) && string.IsNullOrEmpty(tbsNodeInfo.IdValue) &&
			    string.IsNullOrEmpty(tbsNodeInfo.IdValue) && string.IsNullOrEmpty(tbsNodeInfo.IdValue))
			{
				xPathStr = "//descendant-or-self::node()|//@*";
			}
			if (!string.IsNullOrEmpty(tbsNodeInfo.IdValue))
			{
				if (string.IsNullOrEmpty(tbsNodeInfo.IdNamespace))
					xPathStr = "//*[@Id='" + tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@Id='" + tbsNodeInfo.IdValue +
					           "']//@*|//*[@id='" +
					           tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@id='" + tbsNodeInfo.IdValue + "']//@*" +
					           "|//*[@ID='" + tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@ID='" + tbsNodeInfo.IdValue +
					           "']//@*";
				else
				{
					nsMgr2.AddNamespace("ns1", tbsNodeInfo.IdNamespace);
					xPathStr = "//*[@ns1:Id='" + tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@ns1:Id='" +
					           tbsNodeInfo.IdValue +
					           "']//@*|//*[@ns1:Id='" + tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@ns1:Id='" +
					           tbsNodeInfo.IdValue + "']//@*" +
					           "|//*[@ns1:ID='" + tbsNodeInfo.IdValue + "']/descendant-or-self::node()|//*[@ns1:ID='" +
					           tbsNodeInfo.IdValue + "']//@*";
				}
			}

			// A node name overrides any id-based expression built above.
			if (!string.IsNullOrEmpty(tbsNodeInfo.Name))
			{
				if (string.IsNullOrEmpty(tbsNodeInfo.Namespace))
					xPathStr = "//" + tbsNodeInfo.Name + "/descendant-or-self::node()|//" + tbsNodeInfo.Name + "//@*";
				else
				{
					nsMgr2.AddNamespace("ns2", tbsNodeInfo.Namespace);
					xPathStr = "//ns2:" + tbsNodeInfo.Name + "/descendant-or-self::node()|//ns2:" + tbsNodeInfo.Name + "//@*";
				}
			}

			return xPathStr;
		}
        #endregion

		protected virtual HashAlgorithm createDigestor(string digestMethod)
		{
			// CryptoConfig resolves algorithm URIs as well as names; an unknown one returns null,
			// which fails on first use.
			return (HashAlgorithm)CryptoConfig.CreateFromName(digestMethod);
		}

		protected virtual string getCertDigest(XmlSigningParams xsp)
		{
			if (xsp.SigningCertificate != null)
				return Convert.ToBase64String(createDigestor(xsp.DigestMethod).ComputeHash(xsp.SigningCertificate.RawData));

			return Convert.ToBase64String(xsp.SigningCertificateSha1Hash);
		}

		protected virtual string getCertIssuerDN(XmlSigningParams xsp)
		{
			if (xsp.SigningCertificate != null)
				return xsp.SigningCertificate.IssuerX500Name;

			return xsp.SigningCertificateIssuerDN;
		}

		protected virtual string getCertSerial(XmlSigningParams xsp)
		{
			if (xsp.SigningCertificate != null)
			{
				// serial number written as a decimal integer, as required by the Xmldsig standard
				Org.BouncyCastle.Math.BigInteger snAsBI = new Org.BouncyCastle.Math.BigInteger(((BelmeTo.AsnBigInteger)xsp.SigningCertificate.ToAsnCertificate().TbsCertificate.SerialNumber).OctetString);

		        return snAsBI.ToString(10);
			}

			return xsp.SigningCertificateSerialNumber;
		}

		protected abstract XmlElement sign(XmlSigningParams xsp);
		public abstract string GetSignatureId();

		private XmlElement reformatSignatureElement(XmlElement origElement)
		{
			// Rewritten through a fresh document with whitespace kept.
			MemoryStream ms = new MemoryStream();
			XmlWriter xmlWriter = XmlWriter.Create(ms);
			origElement.WriteTo(xmlWriter);
			xmlWriter.Flush();
			ms.Position = 0;

			XmlDocument xd = new XmlDocument { PreserveWhitespace = true };
			xd.Load(ms);

			return xd.DocumentElement;
		}

		public XmlDocument GetUnsignedSignatureElement()
		{
			XmlElement sigEl = getUnsignedSignatureElement();
			// Called after calculateHash, which creates signedXml; before that the subclass has no
			// signature to return.
			XmlElement sigElement = (XmlElement)parentDocument.ImportNode(sigEl, true);

			this.SignatureHolderElement.AppendChild(sigElement);
			return this.SignatureHolderElement.OwnerDocument;
		}

		protected abstract XmlElement getUnsignedSignatureElement();

		#endregion
	}
}
