// Part 009's root store (ExternalRootCertificateStore) is one per process, reads the default
// configuration and reloads on every lookup when RootReload is 0, with no lock; the CRL and OCSP
// stores also take their folders from the default configuration. Tests of several parts use them,
// so test classes must not run at the same time.
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
