using System;
using BelmeTo;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;
using CalvoTec.Validation.Root;

namespace CalvoTec.Crl
{
    /// <summary>
    /// Checks that a stored CRL was signed by the issuer of the certificate it is used for.
    /// </summary>
    internal static class CrlIntegrityChecker
    {
        /// <summary>
        /// The CRL signer is looked up in the root store by the CRL's authority key identifier,
        /// else as the certificate's issuer; false when no signer is found or the signature fails.
        /// </summary>
        internal static bool CheckIntegrity(CertificateListLite crl, CertificateInfo cert, IVerificationProvider provider)
        {
            RootSource rs = new RootSource();
            CertificateInfo issuer = null;
            Extension akiExt = BelmeTo.Utils.GetExtensionByOid(crl.TbsCertList.CrlExtensions, CrlExtensions.AuthorityKeyIdentifier);
            if (akiExt != null)
            {
                AuthorityKeyIdentifier aki = new AuthorityKeyIdentifier();
                aki.Decode(akiExt.ExtnValue.Octet);
                issuer = rs.GetCert(Convert.ToBase64String(aki.KeyIdentifier.Octet));
            }
            if (issuer == null && cert != null)
            {
                issuer = rs.GetIssuerCert(cert);
            }
            if (issuer == null || provider == null)
            {
                return false;
            }
            return new CrlVerifier(crl, issuer.ToAsnCertificate()).Verify(provider).Code == ResultCode.Successful;
        }
    }
}
