/*
 * Builds a WS-Security SecurityTokenReference key-info clause that names the signing certificate
 * by issuer name and decimal serial number inside ds:X509Data/ds:X509IssuerSerial. AddCertificate
 * must be called before GetXml, which reads the stored certificate. Each GetXml call builds a
 * fresh element in a scratch document with a new random wsu:Id, so two calls give different ids.
 * Loading the clause back from XML is refused.
 */
using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using System.Security.Cryptography.X509Certificates;

namespace CalvoTec.XmlSigning.Api
{
	public class SecurityTokenReferenceKeyInfoClause : KeyInfoClause
	{
		private X509Certificate2 cert;

		public SecurityTokenReferenceKeyInfoClause()
		{
		}

		public void AddCertificate(X509Certificate2 cert)
		{
			this.cert = cert;
		}

		public override XmlElement GetXml()
		{
			XmlDocument tmp = new XmlDocument();

			XmlElement dstRefEle = tmp.CreateElement("wsse", "SecurityTokenReference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			XmlAttribute idAttribute = tmp.CreateAttribute("wsu", "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
			idAttribute.InnerText = "STRId-" + Guid.NewGuid().ToString();
			dstRefEle.Attributes.Append(idAttribute);

			XmlElement X509DataElement = tmp.CreateElement("ds", "X509Data", "http://www.w3.org/2000/09/xmldsig#");
			dstRefEle.AppendChild(X509DataElement);

			XmlElement X509IssuerSerialElement = tmp.CreateElement("ds", "X509IssuerSerial", "http://www.w3.org/2000/09/xmldsig#");
			X509DataElement.AppendChild(X509IssuerSerialElement);

			XmlElement X509IssuerNameElement = tmp.CreateElement("ds", "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
			X509IssuerNameElement.InnerText = cert.IssuerName.Name;
			X509IssuerSerialElement.AppendChild(X509IssuerNameElement);


			XmlElement X509SerialNumberElement = tmp.CreateElement("ds", "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");

			// The hex serial has any spaces removed, is parsed base 16 and is written base 10, so
			// "01 0F" becomes "010F" and then "271".
			BigInteger certSerial = new BigInteger(cert.SerialNumber.Replace(" ", ""), 16);
			X509SerialNumberElement.InnerText = certSerial.ToString(10);
			X509IssuerSerialElement.AppendChild(X509SerialNumberElement);

			return dstRefEle;
		}

		public override void LoadXml(XmlElement element)
		{
			throw new NotSupportedException("Loading a security token reference is not supported.");
		}
	}
}
