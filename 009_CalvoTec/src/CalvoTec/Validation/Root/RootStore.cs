/*
 * Static entry points that build a new default RootSource on every call, so each result has gone
 * through the default checkers.
 */
using System.Collections.Generic;
using ZalneRio;

namespace CalvoTec.Validation.Root
{
    public static class RootStore
    {
        public static List<CertificateInfo> GetRootCertChain(CertificateInfo cert)
        {
            return new RootSource().GetRootCertChain(cert);
        }

        public static CertificateInfo GetIssuerCert(CertificateInfo subjectCert)
        {
            return new RootSource().GetIssuerCert(subjectCert);
        }
    }
}
