/*
 * An attribute type is an object identifier with no added behaviour.
 */
namespace BelmeTo
{   
    public class AttributeType:AsnOid
    {
    }
}
