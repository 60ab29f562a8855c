/*
 * A certificate serial number is a big integer with no added rules.
 */
namespace BelmeTo
{
    public class CertificateSerialNumber:  AsnBigInteger
    {
    }
}
