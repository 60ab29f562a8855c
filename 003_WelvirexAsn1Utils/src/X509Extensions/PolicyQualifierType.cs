/*
 * Qualifier kinds accepted by PolicyInfo.AddQualifier, numbered from one, so UserNotice is 2.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum PolicyQualifierType
    {
        CPSuri = 1,
        UserNotice
    }
}
