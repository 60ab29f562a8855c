/*
 * Verifies a CRL's signature by passing the encoded TBS part, the signature bytes and the
 * algorithm to the provider, together with the supplied issuer certificate's public key. The
 * provider's result is returned unchanged, and the caller is responsible for choosing the right
 * issuer.
 */
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio.BasicInterfaces;

namespace ZalneRio
{
    public class CrlVerifier : IVerifier
    {
        private Certificate crlIssuerCertificate;
        private CertificateListLite crl;

        public CrlVerifier(CertificateListLite crl, Certificate crlIssuerCertificate)
        {
            this.crl = crl;
            this.crlIssuerCertificate = crlIssuerCertificate;
        }

        public Result Verify(IVerificationProvider provider)
        {
            return provider.Verify(crl.TbsCertList.Encode(), crl.Signature.OctetString, crl.SignatureAlgorithm, crlIssuerCertificate.TbsCertificate.SubjectPublicKeyInfo);
        }
    }
}
