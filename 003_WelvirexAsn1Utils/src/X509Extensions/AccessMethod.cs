/*
 * Enumerates two access methods, issuing-CA lookup and OCSP, numbered from zero.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum AccessMethod
    {
        caIssuers,
        ocsp
    }
}
