/*
 * A signature policy identifier is a plain object identifier.
 */
namespace BelmeTo
{
    public class SigPolicyId : AsnOid
    {
    }
}
