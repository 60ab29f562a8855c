/*
 * Gender choices that SubjectDirectoryAttribute writes as the letters M and F.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum GenderType
    {
        Male,
        Female
    }
}
