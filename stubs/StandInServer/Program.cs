// Stand-in server program: started alone it serves the hosts of StandInServer.cs (CRL, OCSP,
// TSA, CRL web service) on 127.0.0.1 with a new small PKI (StandInPki.Create) until it is stopped.
//   dotnet run --project stubs/StandInServer [-- PORT]
namespace StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : StandInServer.FreePort();
            StandInPki pki = StandInPki.Create("http://127.0.0.1:" + port);

            using (var server = new StandInServer(pki, port))
            {
                server.Start();
                Console.WriteLine("Stand-in server on " + server.BaseUrl);
                Console.WriteLine("  CRL        " + server.BaseUrl + "/crl/NAME.crl   (" + string.Join(", ", pki.Authorities.Select(a => a.Name)) + ")");
                Console.WriteLine("  OCSP       " + server.OcspUrl);
                Console.WriteLine("  TSA        " + server.TsaUrl + " (user " + pki.TsaUser + ", password " + pki.TsaPassword + ")");
                Console.WriteLine("  KamuSM TSA " + server.KamusmUrl + " (customer " + pki.KamusmCustomerNo + ", password " + pki.KamusmPassword + ")");
                Console.WriteLine("  open TSA   " + server.OpenTsaUrl);
                Console.WriteLine("  XML TSA    " + server.XmlTsaUrl);
                Console.WriteLine("  CRL SOAP   " + server.CrlServiceUrl);
                Console.WriteLine("Stop with Ctrl+C or SIGTERM.");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }
    }
}
