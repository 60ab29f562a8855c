/*
 * Keeps one shared cache of root certificates keyed by subject key identifier and refreshes it
 * before each lookup. The source is, in order of precedence, a built-in list of base64
 * certificates, raw certificate bytes from the configuration, or every file in the configured root
 * directory. A reload happens at most once per RootReload seconds. Every lookup override calls
 * load() and then uses the base-class search.
 */
using System;
using System.Collections.Generic;
using ZalneRio;
using ZalneRio.Config;
using BelmeTo.X509;

namespace CalvoTec.Validation.Root.Store
{
    internal class ExternalRootCertificateStore : RootCertificateStoreBase
    {
        private static ExternalRootCertificateStore instance;

        /// <summary>
        /// The constructor's load runs before any Config can be assigned, so the first fill uses
        /// WelvirexConfig.DefaultConfig.
        /// </summary>
        internal static ExternalRootCertificateStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ExternalRootCertificateStore();
                }
                return instance;
            }
        }

        /// <summary>
        /// MinValue makes the elapsed time huge, so the interval check does not skip the first
        /// load.
        /// </summary>
        private DateTime lastLoad = DateTime.MinValue;

        private ExternalRootCertificateStore()
        {
            load();
        }

        private void load()
        {
            // Example: with RootReload set to 600, a lookup 300 seconds after the last fill reuses
            // the map, and one 601 seconds after rebuilds it. A zero or negative setting reloads
            // on every call.
            if ((DateTime.Now - lastLoad).TotalSeconds < Config.RootReload)
            {
                return;
            }
            // When the roots come from the directory and it is missing, the old map is kept and
            // lastLoad is not updated, so every later call checks the directory again.
            if (!Config.UseDLLStorageForRootCerts && !Config.UseBinaryRawRootCerts && !System.IO.Directory.Exists(Config.RootBase))
            {
                return;
            }

            // The map is cleared before refilling, so certificates removed from the source drop
            // out of the cache.
            subCertMap.Clear();

            if (Config.UseDLLStorageForRootCerts)
            {
                CertificateInfo ci;
                foreach (string serCert in ExternalDLLRootCertificateStore.ROOT_CERTS)
                {
                    try
                    {
                        ci = new CertificateInfo(Convert.FromBase64String(serCert));
                        // A certificate that fails to parse, or whose key is already in the map,
                        // throws and is skipped, so the first one read keeps the key. All
                        // certificates lacking the extension share the empty key, so only the
                        // first of them is kept.
                        subCertMap.Add(GetSKIString(ci.ToAsnCertificate()), ci);
                    }
                    catch { }
                }
            }
            else if (Config.UseBinaryRawRootCerts)
            {
                CertificateInfo ci = null;
                foreach (byte[] serCert in Config.BinaryRawRootCerts)
                {
                    try
                    {
                        ci = new CertificateInfo(serCert);
                        subCertMap.Add(GetSKIString(ci.ToAsnCertificate()), ci);
                    }
                    catch { }
                }
            }
            else
            {
                CertificateInfo ci = null;
                // Every file in the directory is tried as certificate bytes, and files that do not
                // parse are skipped.
                foreach (string certFile in System.IO.Directory.GetFiles(Config.RootBase))
                {
                    try
                    {
                        ci = new CertificateInfo(System.IO.File.ReadAllBytes(certFile));
                        subCertMap.Add(GetSKIString(ci.ToAsnCertificate()), ci);
                    }
                    catch { }
                }
            }

            // Only a completed refill resets the timer.
            lastLoad = DateTime.Now;
        }

        /// <summary>
        /// Each lookup refreshes first, so a stale map is rebuilt before it is searched.
        /// </summary>
        internal override CertificateInfo GetCert(string keyIdentifier)
        {
            load();
            return base.GetCert(keyIdentifier);
        }

        internal override CertificateInfo GetIssuerCert(CertificateInfo subjectCert)
        {
            load();
            return base.GetIssuerCert(subjectCert);
        }

        internal override CertificateInfo GetIssuerCert(BelmeTo.X509.Certificate subjectCert)
        {
            load();
            return base.GetIssuerCert(subjectCert);
        }

        internal override CertificateInfo GetRootCert(BelmeTo.CMS.IssuerSerial issuerSerial)
        {
            load();
            return base.GetRootCert(issuerSerial);
        }

        internal override List<CertificateInfo> GetRootCertChain(CertificateInfo cert)
        {
            load();
            return base.GetRootCertChain(cert);
        }

        internal override string GetStoreType()
        {
            return "DEPO";
        }
    }
}
