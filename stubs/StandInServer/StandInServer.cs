// Stand-in for the hosts the library calls over HTTP, on 127.0.0.1 only: the CRL distribution
// points and CA certificate downloads (GET), the OCSP responder, the time-stamp authorities (generic
// RFC 3161, KamuSM with its Identity header, an account-free one, the XML service) and the CRL web
// service (SOAP). Every answer is made and signed at request time with the StandInPki it is given.
//
//   GET  /crl/NAME.crl          DER CRL of the CA named NAME (any path ending NAME.crl)
//   GET  /ca/NAME.cer           DER certificate of the CA named NAME (AIA caIssuers)
//   POST /ocsp                  application/ocsp-request -> application/ocsp-response
//   POST /tsa                   RFC 3161; account: Basic user:password or headers t_username/t_password (401 if wrong)
//   POST /kamusm                RFC 3161; the Identity header must match (rejection TimeStampResp if not)
//   POST /tsa/open              RFC 3161 without an account (EdelWebTsRequestSender)
//   POST /ts.aspx               XML service: raw data in, <r><Code>0</Code><Message>B64 token</Message></r> out
//   POST /crl/crl.asmx          CRL web service, SOAP 1.1 (wire format: CrlWebService.cs)
using System.Net;
using System.Net.Sockets;
using System.Text;
using Org.BouncyCastle.Tsp;

namespace StandIn
{
    public class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly CrlPublisher crls;
        private readonly OcspResponder ocsp;
        private readonly TimeStampAuthority tsa;
        private readonly CrlWebService crlService;
        private Task loop;

        public StandInServer(StandInPki pki, int port)
        {
            Pki = pki;
            Port = port;
            crls = new CrlPublisher(pki);
            ocsp = new OcspResponder(pki);
            tsa = new TimeStampAuthority(pki);
            crlService = new CrlWebService(pki, crls);
        }

        public StandInPki Pki { get; }
        public int Port { get; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string OcspUrl { get { return BaseUrl + "/ocsp"; } }
        public string TsaUrl { get { return BaseUrl + "/tsa"; } }
        public string KamusmUrl { get { return BaseUrl + "/kamusm"; } }
        public string OpenTsaUrl { get { return BaseUrl + "/tsa/open"; } }
        public string XmlTsaUrl { get { return BaseUrl + "/ts.aspx"; } }
        public string CrlServiceUrl { get { return BaseUrl + "/crl/crl.asmx"; } }
        /// <summary>Number of requests answered so far (a test can see that a call reached the host).</summary>
        public int RequestCount { get { return requestCount; } }
        private int requestCount;

        /// <summary>A TCP port free on 127.0.0.1 now (to build a PKI whose certificates point at it before starting).</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>A new small PKI (StandInPki.Create) and a server for it on a free port, started.</summary>
        public static StandInServer StartNew()
        {
            int port = FreePort();
            var server = new StandInServer(StandInPki.Create("http://127.0.0.1:" + port), port);
            server.Start();
            return server;
        }

        public StandInServer Start()
        {
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            // Publish each CA's first CRL now, as a running CA has one out before anything is signed.
            foreach (var ca in Pki.Authorities)
                crls.Current(ca);
            loop = Task.Run(Loop);
            return this;
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Interlocked.Increment(ref requestCount);
            HttpListenerRequest req = context.Request;
            HttpListenerResponse resp = context.Response;
            try
            {
                string path = req.Url.AbsolutePath.TrimEnd('/');
                string lower = path.ToLowerInvariant();
                bool post = req.HttpMethod == "POST";
                if (req.HttpMethod == "GET" && lower.EndsWith(".crl"))
                {
                    var ca = Pki.FindAuthority(Path.GetFileNameWithoutExtension(path));
                    if (ca == null) Send(resp, 404, "text/plain", Encoding.UTF8.GetBytes("No such CA"));
                    else Send(resp, 200, "application/pkix-crl", crls.Current(ca).GetEncoded());
                }
                else if (req.HttpMethod == "GET" && lower.EndsWith(".cer"))
                {
                    var ca = Pki.FindAuthority(Path.GetFileNameWithoutExtension(path));
                    if (ca == null) Send(resp, 404, "text/plain", Encoding.UTF8.GetBytes("No such CA"));
                    else Send(resp, 200, "application/pkix-cert", ca.Certificate.GetEncoded());
                }
                else if (lower == "/ocsp" && post)
                {
                    Send(resp, 200, "application/ocsp-response", ocsp.Answer(ReadBody(req)));
                }
                else if (lower == "/tsa" && post)
                {
                    byte[] body = ReadBody(req);
                    if (!tsa.CheckAccount(req.Headers["Authorization"], req.Headers["t_username"], req.Headers["t_password"]))
                    {
                        resp.AddHeader("WWW-Authenticate", "Basic realm=\"StandIn TSA\"");
                        Send(resp, 401, "text/plain", Encoding.UTF8.GetBytes("Wrong time-stamp account"));
                    }
                    else
                    {
                        Send(resp, 200, "application/timestamp-reply", tsa.Answer(body));
                    }
                }
                else if (lower == "/kamusm" && post)
                {
                    string identity = req.Headers["Identity"];
                    Send(resp, 200, "application/timestamp-reply", tsa.Answer(ReadBody(req),
                        r => tsa.CheckIdentity(identity, r.GetMessageImprintDigest())));
                }
                else if (lower == "/tsa/open" && post)
                {
                    Send(resp, 200, "application/timestamp-reply", tsa.Answer(ReadBody(req)));
                }
                else if (lower.EndsWith("/ts.aspx") && post)
                {
                    Send(resp, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(tsa.AnswerXml(ReadBody(req))));
                }
                else if (lower.EndsWith(".asmx") && post)
                {
                    int status;
                    string xml = crlService.Answer(Encoding.UTF8.GetString(ReadBody(req)), out status);
                    Send(resp, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
                }
                else
                {
                    Send(resp, 404, "text/plain", Encoding.UTF8.GetBytes("Not found: " + req.HttpMethod + " " + path));
                }
            }
            catch (Exception e)
            {
                try
                {
                    Send(resp, 500, "text/plain", Encoding.UTF8.GetBytes(e.GetType().Name + ": " + e.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        private static byte[] ReadBody(HttpListenerRequest req)
        {
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static void Send(HttpListenerResponse resp, int status, string contentType, byte[] body)
        {
            resp.StatusCode = status;
            resp.ContentType = contentType;
            resp.ContentLength64 = body.Length;
            resp.OutputStream.Write(body, 0, body.Length);
            resp.OutputStream.Close();
        }
    }
}
