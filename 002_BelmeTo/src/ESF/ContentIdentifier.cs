/*
 * Models a content identifier as a plain octet string, unchanged.
 */
namespace BelmeTo.ESF
{
    public class ContentIdentifier : AsnOctetString
    {
        public ContentIdentifier()
            : base()
        {
        }
    }
}
