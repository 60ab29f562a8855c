/*
 * Enumerates extended key usage purposes, from any usage to OCSP signing, numbered from zero.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum ExtendedKeyUsage
    {
        anyExtendedKeyUsage,
        serverAuth,
        clientAuth,
        codeSigning,
        emailProtection,
        timeStamping,
        OCSPSigning
    }
}
