using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    /// <summary>
    /// Qualifier identifier then an optional qualifier of open type.
    /// </summary>
    public class SigPolicyQualifierInfo : AsnSequence
    {
        private AsnOid sigPolicyQualifierId = new AsnOid();
        public AsnOid SigPolicyQualifierId
        {
            get { return sigPolicyQualifierId; }
        }
        private AsnOpenType sigQualifier = new AsnOpenType();
        public AsnOpenType SigQualifier
        {
            get { return sigQualifier; }
        }

        public SigPolicyQualifierInfo()
            : base()
        {
            // The qualifier is optional and last, so an entry with only the identifier still
            // decodes.
            sigQualifier.SetAsOptional();
            members.Add(sigPolicyQualifierId);
            members.Add(sigQualifier);
        }
    }
}
