// One stand-in server (stubs/StandInServer: CRL distribution point, OCSP responder, TSAs, CRL web
// service on 127.0.0.1) for the whole test run, with its small PKI. Use StandInServerFixture.Shared,
// or take the class as an xunit fixture (every instance wraps the same server).
using System;
using System.Threading;
using StandIn;

namespace Security.Tests.Helpers
{
    public sealed class StandInServerFixture : IDisposable
    {
        private static readonly Lazy<StandInServer> server =
            new Lazy<StandInServer>(StandInServer.StartNew, LazyThreadSafetyMode.ExecutionAndPublication);
        private static int issued;

        public static StandInServerFixture Shared { get; } = new StandInServerFixture();

        public StandInServer Server { get { return server.Value; } }
        public StandInPki Pki { get { return Server.Pki; } }
        public string BaseUrl { get { return Server.BaseUrl; } }

        /// <summary>Self-signed root CA (trust anchor).</summary>
        public StandInCredential Root { get { return Pki.Authorities[0]; } }
        /// <summary>Issuing CA (under Root) of the TSA, OCSP responder and signers; its CRL is BaseUrl/crl/ca.crl.</summary>
        public StandInCredential Ca { get { return Pki.Authorities[1]; } }
        public StandInCredential Tsa { get { return Pki.Tsa; } }
        public StandInCredential Ocsp { get { return Pki.OcspResponder; } }
        /// <summary>Good end-entity signer (qualified-certificate statements, CRL DP and OCSP pointing at the server).</summary>
        public StandInCredential Signer { get { return Pki.EndEntities[0]; } }
        /// <summary>End-entity signer the PKI has revoked (keyCompromise).</summary>
        public StandInCredential Revoked { get { return Pki.EndEntities[1]; } }

        /// <summary>Issues a new end-entity credential under Ca (a test that revokes one takes its own).</summary>
        public StandInCredential NewSigner(string commonName)
        {
            int n = Interlocked.Increment(ref issued);
            return Pki.Issue("signer" + n, "CN=" + commonName + ",SERIALNUMBER=" + (20000000000L + n) + ",O=StandIn,C=TR",
                StandInPki.Kind.EndEntity, Ca, "signer" + n + "@example.com");
        }

        /// <summary>The certificates as DER, root first: what a test's root store takes.</summary>
        public byte[][] TrustedDer()
        {
            return new[] { Root.Certificate.GetEncoded(), Ca.Certificate.GetEncoded() };
        }

        /// <summary>The shared server lives for the whole run; nothing to do per fixture.</summary>
        public void Dispose()
        {
        }
    }
}
