/*
 * Chooses the revocation checker for a RevocationCheckTypes setting: OCSP alone, CRL alone, or
 * OCSP with a CRL checker chained behind it as fallback. Every checker gets the same time,
 * verifier and grace-period flag.
 */
using ZalneRio.Config;
using ZalneRio;
using System;

namespace CalvoTec.Validation
{
    class CertificateRevocationCheckFactory
    {
        internal static CertificateRevocationHandler GetInstance(RevocationCheckTypes revOptions, DateTime time, IVerificationProvider verifier, bool checkGracePeriod)
        {
            CertificateRevocationHandler checkerObj = null;
            switch (revOptions)
            {
                case RevocationCheckTypes.Ocsp:
                    return new OcspCheck(time, verifier, checkGracePeriod);
                case RevocationCheckTypes.Crl:
                    return new CrlCheck(time, verifier, checkGracePeriod);
                case RevocationCheckTypes.OcspCrl:
                    checkerObj =  new OcspCheck(time, verifier, checkGracePeriod);
                    checkerObj.SetNextChecker(new CrlCheck(time, verifier, checkGracePeriod));
                    return checkerObj;
                // Any other setting falls back to a CRL-only check.
                default:
                    return new CrlCheck(time, verifier, checkGracePeriod);
            }
        }
    }
}
