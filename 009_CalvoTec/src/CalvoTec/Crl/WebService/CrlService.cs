using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Client of the CRL web service: SOAP 1.1 over HTTP, operations in the namespace
    /// http://tempuri.org/. Url starts as the application setting; callers set it from the config.
    /// </summary>
    public class CrlService : IDisposable
    {
        /// <summary>
        /// Both the element namespace and the SOAPAction header are built from this, so operation
        /// names must match the service exactly.
        /// </summary>
        private const string ServiceNamespace = "http://tempuri.org/";
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace tns = ServiceNamespace;

        private readonly HttpClient client = new HttpClient();

        public CrlService()
        {
            // The default endpoint comes from application settings. Assign Url before the first
            // call to use another endpoint.
            this.Url = global::CalvoTec.Properties.Settings.Default.CalvoTec_Crl_WebService_CrlService;
        }

        public string Url { get; set; }

        /// <summary>
        /// Returns the DER lists the service holds for the certificate's issuer, or null.
        /// </summary>
        public byte[][] GetCrls(byte[] certificate, DateTime signingTime)
        {
            // RoundtripKind writes a Utc time with Z and a Local time with its offset. An
            // Unspecified kind carries no zone at all.
            XElement result = invoke("GetCrls",
                new XElement(tns + "certificate", Convert.ToBase64String(certificate)),
                new XElement(tns + "signingTime", XmlConvert.ToString(signingTime, XmlDateTimeSerializationMode.RoundtripKind)));
            if (isNil(result))
                return null;

            List<byte[]> crls = new List<byte[]>();
            foreach (XElement item in result.Elements(tns + "base64Binary"))
            {
                // A nil entry stays as null in the array, so positions keep matching the response
                // items.
                crls.Add(isNil(item) ? null : Convert.FromBase64String(item.Value));
            }
            return crls.ToArray();
        }

        /// <summary>
        /// Returns the DER list with the given number, issuer CN and issue time, or null.
        /// </summary>
        public byte[] FindReferencedCrl(string crlNumber, string issuerCommonName, DateTime crlIssueTime)
        {
            XElement result = invoke("FindReferencedCrl",
                new XElement(tns + "crlNumber", crlNumber),
                new XElement(tns + "issuerCommonName", issuerCommonName),
                new XElement(tns + "crlIssueTime", XmlConvert.ToString(crlIssueTime, XmlDateTimeSerializationMode.RoundtripKind)));
            // An empty or blank result means no match. Without this check, decoding it would give
            // an empty array instead of null.
            if (isNil(result) || result.Value.Trim().Length == 0)
                return null;
            return Convert.FromBase64String(result.Value);
        }

        /// <summary>
        /// Posts one operation and returns its &lt;operation&gt;Result element (null when absent).
        /// A SOAP fault or an HTTP error throws.
        /// </summary>
        private XElement invoke(string operation, params XElement[] parameters)
        {
            // Parameters go inside the operation element in the tns namespace, in the order the
            // caller passes them.
            XDocument envelope = new XDocument(
                new XElement(soap + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "soap", soap.NamespaceName),
                    new XElement(soap + "Body",
                        new XElement(tns + operation, parameters))));

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url))
            {
                request.Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml");
                request.Headers.Add("SOAPAction", "\"" + ServiceNamespace + operation + "\"");

                // Send is synchronous and blocks the caller. The shared client lives until
                // Dispose.
                using (HttpResponseMessage response = client.Send(request))
                {
                    string body = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8).ReadToEnd();
                    XElement soapBody = null;
                    try
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are prohibited and no resolver is set, so the response cannot pull
                        // in external entities.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(new StringReader(body), settings))
                        {
                            soapBody = XDocument.Load(reader).Root.Element(soap + "Body");
                        }
                    }
                    catch (XmlException)
                    {
                        // When the body is not XML, an HTTP error status throws first. Otherwise
                        // the XmlException is rethrown.
                        response.EnsureSuccessStatusCode();
                        throw;
                    }

                    // A fault is checked before the status because SOAP 1.1 faults arrive with
                    // HTTP 500, and the fault text tells more.
                    XElement fault = soapBody == null ? null : soapBody.Element(soap + "Fault");
                    if (fault != null)
                    {
                        // In SOAP 1.1, faultstring is an unqualified element, so it is read
                        // without a namespace.
                        throw new InvalidOperationException("Sil servisi hata döndü: " + (string)fault.Element("faultstring"));
                    }
                    response.EnsureSuccessStatusCode();

                    // A missing Body or Response element yields null, which callers treat like an
                    // xsi:nil result.
                    XElement operationResponse = soapBody == null ? null : soapBody.Element(tns + operation + "Response");
                    return operationResponse == null ? null : operationResponse.Element(tns + operation + "Result");
                }
            }
        }

        private static bool isNil(XElement element)
        {
            // An absent element counts as nil, as does an xsi:nil attribute with the exact text
            // "true".
            return element == null || (string)element.Attribute(xsi + "nil") == "true";
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
