using System;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CalvoTec.XmlSigning.Api
{
	/// <summary>
	/// Points to the signer's certificate carried elsewhere in the message as a WS-Security
	/// BinarySecurityToken, by that token's Id.
	/// </summary>
	public class SecurityTokenReferenceWSSKeyInfoClause : KeyInfoClause
	{
		private string binarySecurityTokenIdValue;

		public SecurityTokenReferenceWSSKeyInfoClause()
		{
		}

		public void SetBinarySecurityTokenIdValue(string idValue)
		{
			this.binarySecurityTokenIdValue = idValue;
		}

		public override XmlElement GetXml()
		{
			XmlDocument tmp = new XmlDocument();

			XmlElement dstRefEle = tmp.CreateElement("wsse", "SecurityTokenReference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");

			XmlElement referenceElement = tmp.CreateElement("wsse", "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			referenceElement.SetAttribute("URI", "#" + binarySecurityTokenIdValue);
			referenceElement.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
			dstRefEle.AppendChild(referenceElement);

			return dstRefEle;
		}

		public override void LoadXml(XmlElement element)
		{
			// Like the issuer-serial clause, this one is only written.
			throw new NotSupportedException("Loading a security token reference is not supported.");
		}
	}
}
