/*
 * Models the type of other revocation values as an object identifier.
 */
using BelmeTo;

namespace BelmeTo.ESF
{
    public class OtherRevValType : AsnOid
    {
        public OtherRevValType()
            : base()
        { }
    }
}
