// Shared set-up of the part 009 tests: the default configuration pointed at temporary folders and at
// the stand-in server's PKI (the root store and the CRL/OCSP stores read the default configuration),
// and CAdES signers on the stand-in token (keys imported from the stand-in PKI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Security.Tests.Helpers;
using StandIn;
using Welvirex.CryptoHW;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P009
{
    internal static class P009Support
    {
        private static readonly object sync = new object();
        private static readonly HashSet<string> imported = new HashSet<string>();
        private static string folder;

        public static StandInServerFixture Fx { get { return StandInServerFixture.Shared; } }

        /// <summary>
        /// Folders (where none are set), the stand-in's trusted roots (added to the in-memory list)
        /// and the verification provider of the default configuration, once. Other parts' tests
        /// share it, so nothing they set is taken away.
        /// </summary>
        public static string Folder
        {
            get
            {
                lock (sync)
                {
                    if (folder == null)
                    {
                        string dir = Directory.CreateTempSubdirectory("p009-").FullName;
                        WelvirexConfig c = WelvirexConfig.DefaultConfig;
                        lock (c)
                        {
                            c.RootBase = existingOr(c.RootBase, Path.Combine(dir, "RootBase"));
                            c.CrlBase = existingOr(c.CrlBase, Path.Combine(dir, "CrlBase"));
                            c.OcspBase = existingOr(c.OcspBase, Path.Combine(dir, "OcspBase"));
                            c.RevocationPoint = existingOr(c.RevocationPoint, Path.Combine(dir, "RevocationPoint"));
                            c.UseBinaryRawRootCerts = true;
                            c.RootReload = 0;
                            // A new list: the root store may be reading the old one right now.
                            List<byte[]> roots = new List<byte[]>(c.BinaryRawRootCerts ?? new List<byte[]>());
                            foreach (byte[] der in Fx.TrustedDer())
                                if (!roots.Exists(r => r.AsSpan().SequenceEqual(der)))
                                    roots.Add(der);
                            c.BinaryRawRootCerts = roots;
                            if (c.VerificationProvider == null)
                                c.SetVerificationProvider(new ZalveRia.VerificationProvider());
                        }
                        folder = dir;
                    }
                    return folder;
                }
            }
        }

        private static string existingOr(string current, string fresh)
        {
            if (!string.IsNullOrEmpty(current) && Path.IsPathRooted(current) && Directory.Exists(current))
                return current;
            return Directory.CreateDirectory(fresh).FullName;
        }

        /// <summary>A copy of the default configuration with the given revocation settings.</summary>
        public static WelvirexConfig Config(RevocationCheckTypes check, CrlCheckOption crl, OcspCheckOption ocsp)
        {
            string unused = Folder;
            WelvirexConfig c = WelvirexConfig.DefaultConfig.Clone();
            c.RevocationCheck = check;
            c.CrlCheckOptions = new List<CrlCheckOption> { crl };
            c.OcspCheckOptions = ocsp;
            return c;
        }

        /// <summary>Puts the credential's key and certificate on the token (once) and returns its CAdES signer.</summary>
        public static ISignatureProvider Signer(Device device, StandInCredential credential)
        {
            lock (sync)
            {
                if (imported.Add(credential.Name + credential.Certificate.SerialNumber))
                {
                    var store = new Pkcs12StoreBuilder().Build();
                    store.SetKeyEntry("p009", new AsymmetricKeyEntry(credential.PrivateKey), new[] { new X509CertificateEntry(credential.Certificate) });
                    string path = Path.Combine(Folder, "import.pfx");
                    using (var f = File.Create(path))
                        store.Save(f, "pfx".ToCharArray(), new SecureRandom());
                    new TokenObjectManager(device).PfxImportToHSM(path, "pfx");
                    File.Delete(path);
                }
            }
            return new DeviceSignFactory(device).GetInstance(new CertificateInfo(credential.Certificate.GetEncoded()));
        }
    }
}
