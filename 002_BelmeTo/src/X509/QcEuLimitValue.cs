/*
 * An EU limit value has the same layout as MonetaryValue.
 */
namespace BelmeTo.X509
{
    public class QcEuLimitValue : MonetaryValue
    {
    }
}
