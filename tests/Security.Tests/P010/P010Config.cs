// Settings of the 010 tests: stand-in roots in memory, data folders in a temporary directory,
// the CRL web service and the XML time-stamp service on the stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using Security.Tests.Helpers;
using ZalneRio.Config;

namespace Security.Tests.P010
{
    internal static class P010Config
    {
        private static readonly Lazy<WelvirexConfig> config = new Lazy<WelvirexConfig>(make);

        /// <summary>
        /// A copy of the shared settings, with CRL and OCSP stores of its own (what one test
        /// stores does not steer another's references).
        /// </summary>
        public static WelvirexConfig Get()
        {
            WelvirexConfig cfg = config.Value.Clone();
            string dir = Directory.CreateTempSubdirectory("p010-").FullName;
            cfg.CrlBase = Directory.CreateDirectory(Path.Combine(dir, "CrlBase")).FullName;
            cfg.OcspBase = Directory.CreateDirectory(Path.Combine(dir, "OcspBase")).FullName;
            return cfg;
        }

        private static WelvirexConfig make()
        {
            var fx = StandInServerFixture.Shared;
            string dir = Directory.CreateTempSubdirectory("p010-").FullName;
            var cfg = new WelvirexConfig();
            cfg.MakeDefaultSettings();
            foreach (string sub in new[] { "RootBase", "CrlBase", "OcspBase", "RevocationPoint" })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            cfg.RootBase = Path.Combine(dir, "RootBase");
            cfg.CrlBase = Path.Combine(dir, "CrlBase");
            cfg.OcspBase = Path.Combine(dir, "OcspBase");
            cfg.RevocationPoint = Path.Combine(dir, "RevocationPoint");
            cfg.UseBinaryRawRootCerts = true;
            cfg.BinaryRawRootCerts = new List<byte[]>(fx.TrustedDer());
            cfg.RootReload = 0;
            cfg.CrlWebServiceUrl = fx.Server.CrlServiceUrl;
            cfg.CustomTimestampServerUrl = fx.Server.XmlTsaUrl;
            cfg.SetVerificationProvider(new ZalveRia.VerificationProvider());
            // The root store is one per process and RootSource fills it from the default settings
            // (roots and verifier): they must trust the stand-in roots too.
            string unused = Security.Tests.P009.P009Support.Folder;
            return cfg;
        }
    }
}
