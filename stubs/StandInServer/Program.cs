// Stand-in server program: started standalone it serves the hosts of StandInServer.cs (CRL, OCSP,
// TSA, CRL web service) on 127.0.0.1 for the example program until it is stopped.
//   dotnet run --project stubs/StandInServer -- FOLDER [PORT]
// FOLDER holds the PKI: when it has none (standin.properties + standin-pki.pfx), a new one is made
// (certificates pointing at PORT, or a free port) and written there: NAME.cer/.pem/.pfx for root, ca,
// tsa, ocsp, signer, revoked (PFX password "standin") and standin.properties (URLs and accounts).
namespace StandIn
{
    public static class Program
    {
        public const string PfxPassword = "standin";

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] == "-h" || args[0] == "--help")
            {
                Console.Error.WriteLine("usage: StandInServer FOLDER [PORT]");
                return 2;
            }
            string folder = Path.GetFullPath(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;

            StandInPki pki = StandInPki.Load(folder);
            if (pki == null)
            {
                if (port == 0)
                    port = StandInServer.FreePort();
                pki = StandInPki.Create("http://127.0.0.1:" + port);
                pki.Save(folder, PfxPassword);
                Console.WriteLine("New PKI written to " + folder);
            }
            else
            {
                Console.WriteLine("PKI loaded from " + folder);
            }

            using (var server = new StandInServer(pki))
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
