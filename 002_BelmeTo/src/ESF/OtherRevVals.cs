/*
 * Carries other revocation values as a type OID followed by an open-type value, both required and
 * registered in that order.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class OtherRevVals : AsnSequence
    {
        private OtherRevValType otherRevValType = new OtherRevValType();
        public OtherRevValType OtherRevValType
        {
            get { return otherRevValType; }
        }
        private AsnOpenType otherRevVals = new AsnOpenType();
        public AsnOpenType OtherRevocationValues
        {
            get { return otherRevVals; }
        }
        public OtherRevVals()
            : base()
        {
            members.Add(otherRevValType);
            members.Add(otherRevVals);

        }
    }
}
