/*
 * Models the message digest attribute value as a plain octet string.
 */
using BelmeTo;

namespace BelmeTo.CMS
{
    public class MessageDigest : AsnOctetString
    {
        public MessageDigest()
            : base()
        {
        }
    }
}
