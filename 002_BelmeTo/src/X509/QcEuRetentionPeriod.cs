/*
 * A retention period is held as a plain integer.
 */
namespace BelmeTo.X509
{
    public class QcEuRetentionPeriod : AsnInteger
    {
    }
}
