/*
 * Models the type of other revocation references as an object identifier.
 */
using BelmeTo;

namespace BelmeTo.ESF
{
    public class OtherRevRefType : AsnOid
    {
        public OtherRevRefType()
            : base()
        { }
    }
}
