/*
 * Models a hash value as a plain octet string, unchanged.
 */
namespace BelmeTo.ESF
{
    public class OtherHashValue : AsnOctetString
    {
        public OtherHashValue():base()
        {
        }
    }
}
