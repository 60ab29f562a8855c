/*
 * Models claimed attributes as a sequence of Attribute values, unchanged.
 */
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class ClaimedAttributes : AsnSequenceOf<Attribute>
    {
        public ClaimedAttributes()
            : base()
        {
        }
    }
}
