/*
 * Each value equals the X.509 GeneralName choice tag for that name form.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum AlternativeNameType
    {
        EMail = 1,
        DNS = 2,
        URI = 6,
        IPAddress = 7

    }
}
