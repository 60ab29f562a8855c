// Stand-in for the CRL web service (the ASMX service "WelvirexCrlService/crl.asmx" that the client
// proxy CalvoTec.Crl.WebService.CrlService calls from ServiceCrlFinder, ArchiveHelper,
// ArchiveCollector and 012's XmlArchiveCollector). It answers from the CRLs the stand-in's
// CrlPublisher issues for the test PKI's CAs.
//
// WIRE FORMAT (agreed with the client proxy; SOAP 1.1, ASMX defaults):
//   POST {BaseUrl}/crl/crl.asmx        (any path ending in ".asmx" is answered)
//   Content-Type: text/xml; charset=utf-8
//   SOAPAction: "http://tempuri.org/{Operation}"   (not required: the operation is the name of the
//                                                   first element inside soap:Body)
//   Envelope ns  soap = http://schemas.xmlsoap.org/soap/envelope/
//   Service ns   tns  = http://tempuri.org/   (replies use it; requests may use any namespace)
//   Parameters are read by position inside the operation element; their names are the ones below.
//   byte[] = xsd:base64Binary; byte[][] = a sequence of <base64Binary> elements (ArrayOfBase64Binary);
//   DateTime = xsd:dateTime (XmlConvert): "Z" = UTC, "+hh:mm" = converted to UTC, no zone = read as UTC.
//
//   GetCrls(byte[] certificate, DateTime signingTime) -> byte[][]
//     <tns:GetCrls><tns:certificate>B64 DER certificate</tns:certificate>
//                  <tns:signingTime>dateTime</tns:signingTime></tns:GetCrls>
//     <tns:GetCrlsResponse><tns:GetCrlsResult><tns:base64Binary>B64 DER CRL</tns:base64Binary>...
//     </tns:GetCrlsResult></tns:GetCrlsResponse>
//     Every CRL issued by the certificate's issuer (issuer DN equal) whose nextUpdate is not before
//     signingTime: first those that cover it (thisUpdate <= signingTime), then later ones, each group
//     newest first; an empty GetCrlsResult when the issuer is not a CA of the PKI.
//   FindReferencedCrl(string crlNumber, string issuerCommonName, DateTime crlIssueTime) -> byte[]
//     crlNumber = Base64 of the DER INTEGER of the CRLNumber; issuerCommonName = first CN of the
//     CRL issuer; crlIssueTime = the CRL's thisUpdate (matched to the second).
//     <tns:FindReferencedCrlResponse><tns:FindReferencedCrlResult>B64 DER CRL
//     </tns:FindReferencedCrlResult></tns:FindReferencedCrlResponse>
//     No FindReferencedCrlResult element when no CRL matches (the proxy returns null).
//   Errors: HTTP 500 with <soap:Fault><faultcode>soap:Client|soap:Server</faultcode><faultstring>..</faultstring>.
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace StandIn
{
    public class CrlWebService
    {
        public const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string ServiceNs = "http://tempuri.org/";
        private static readonly XNamespace soap = SoapNs;
        private static readonly XNamespace tns = ServiceNs;

        private readonly StandInPki pki;
        private readonly CrlPublisher publisher;

        public CrlWebService(StandInPki pki, CrlPublisher publisher)
        {
            this.pki = pki;
            this.publisher = publisher;
        }

        /// <summary>Answers one SOAP request; statusCode is 200, or 500 for a fault.</summary>
        public string Answer(string requestXml, out int statusCode)
        {
            XElement operation;
            try
            {
                XDocument doc = XDocument.Parse(requestXml);
                XElement body = doc.Root?.Element(soap + "Body");
                operation = body?.Elements().FirstOrDefault();
                if (operation == null)
                    throw new FormatException("No SOAP 1.1 Body element");
            }
            catch (Exception e)
            {
                statusCode = 500;
                return Fault("soap:Client", "Invalid SOAP request: " + e.Message);
            }

            List<XElement> args = operation.Elements().ToList();
            string name = operation.Name.LocalName;
            try
            {
                XElement result;
                switch (name)
                {
                    case "GetCrls":
                        result = Array(name, GetCrls(Convert.FromBase64String(Arg(args, 0)), Time(Arg(args, 1))));
                        break;
                    case "FindReferencedCrl":
                        byte[] crl = FindReferencedCrl(Arg(args, 0), Arg(args, 1), Time(Arg(args, 2)));
                        result = new XElement(tns + "FindReferencedCrlResponse");
                        if (crl != null)
                            result.Add(new XElement(tns + "FindReferencedCrlResult", Convert.ToBase64String(crl)));
                        break;
                    default:
                        statusCode = 500;
                        return Fault("soap:Client", "Unknown operation " + name);
                }
                statusCode = 200;
                return Envelope(result);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                statusCode = 500;
                return Fault("soap:Client", name + ": " + e.Message);
            }
            catch (Exception e)
            {
                statusCode = 500;
                return Fault("soap:Server", name + ": " + e.Message);
            }
        }

        public List<byte[]> GetCrls(byte[] certificate, DateTime signingTime)
        {
            X509Certificate cert = new X509CertificateParser().ReadCertificate(certificate);
            if (cert == null)
                throw new FormatException("certificate is not a DER certificate");
            return CrlsOf(pki.FindAuthority(cert.IssuerDN), signingTime);
        }

        public byte[] FindReferencedCrl(string crlNumberB64, string issuerCommonName, DateTime crlIssueTime)
        {
            var number = DerInteger.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(crlNumberB64))).Value;
            foreach (var ca in pki.Authorities.Where(a => CommonName(a.Certificate.SubjectDN) == issuerCommonName))
            {
                foreach (X509Crl crl in publisher.All(ca))
                {
                    if (number.Equals(CrlPublisher.NumberOf(crl))
                        && Math.Abs((crl.ThisUpdate.ToUniversalTime() - crlIssueTime).TotalSeconds) < 1)
                        return crl.GetEncoded();
                }
            }
            return null;
        }

        private List<byte[]> CrlsOf(StandInCredential ca, DateTime time)
        {
            if (ca == null)
                return new List<byte[]>();
            // The callers take the first CRL and want it to cover the time (thisUpdate <= time < nextUpdate):
            // those come first, then later ones, each group newest first.
            return publisher.All(ca)
                .Where(c => c.NextUpdate == null || c.NextUpdate.Value.ToUniversalTime() >= time)
                .OrderBy(c => c.ThisUpdate.ToUniversalTime() <= time ? 0 : 1)
                .Select(c => c.GetEncoded()).ToList();
        }

        private static string CommonName(X509Name name)
        {
            var values = name.GetValueList(X509Name.CN);
            return values.Count == 0 ? null : values[0];
        }

        private static string Arg(List<XElement> args, int i)
        {
            if (i >= args.Count)
                throw new ArgumentException("parameter " + (i + 1) + " missing");
            return args[i].Value.Trim();
        }

        private static DateTime Time(string s)
        {
            DateTime t = XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
            return t.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(t, DateTimeKind.Utc) : t.ToUniversalTime();
        }

        private static XElement Array(string operation, List<byte[]> items)
        {
            return new XElement(tns + (operation + "Response"),
                new XElement(tns + (operation + "Result"),
                    items.Select(b => new XElement(tns + "base64Binary", Convert.ToBase64String(b)))));
        }

        private static string Envelope(XElement content)
        {
            var env = new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(soap + "Body", content));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + env.ToString(SaveOptions.DisableFormatting);
        }

        private static string Fault(string code, string message)
        {
            return Envelope(new XElement(soap + "Fault",
                new XElement("faultcode", code),
                new XElement("faultstring", message)));
        }
    }
}
