using BelmeTo;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    /// <summary>
    /// Policy identifier, its hash, then optional qualifiers.
    /// </summary>
    public class SignaturePolicyIdentifier : AsnSequence
    {
        private AsnOid sigPolicyId = new AsnOid();
        public AsnOid SigPolicyId
        {
            get { return sigPolicyId; }
        }
        private OtherHashAlgAndValue sigPolicyHash = new OtherHashAlgAndValue();
        public OtherHashAlgAndValue SigPolicyHash
        {
            get { return sigPolicyHash; }
        }
        private AsnSequenceOf<SigPolicyQualifierInfo> sigPolicyQualifiers =
            new AsnSequenceOf<SigPolicyQualifierInfo>();
        public AsnSequenceOf<SigPolicyQualifierInfo> SigPolicyQualifiers
        {
            get { return sigPolicyQualifiers; }
        }

        public SignaturePolicyIdentifier()
            : base()
        {
            sigPolicyQualifiers.SetAsOptional();
            members.Add(sigPolicyId);
            members.Add(sigPolicyHash);
            members.Add(sigPolicyQualifiers);
        }
    }
}
