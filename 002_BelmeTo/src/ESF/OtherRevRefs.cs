/*
 * Carries other revocation references as a type OID followed by an open-type value, both required;
 * the value is exposed as OtherRevocationRefrences.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class OtherRevRefs : AsnSequence
    {
        private OtherRevRefType otherRevRefType = new OtherRevRefType();
        public OtherRevRefType OtherRevRefType
        {
            get { return otherRevRefType; }
        }
        private AsnOpenType otherRevRefs = new AsnOpenType();
        public AsnOpenType OtherRevocationRefrences
        {
            get { return otherRevRefs; }
        }

        public OtherRevRefs()
            : base()
        {
            members.Add(otherRevRefType);
            members.Add(otherRevRefs);
        }
    }
}
