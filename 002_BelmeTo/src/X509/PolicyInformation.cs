/*
 * Holds a certificate policy OID followed by an optional sequence of policy qualifiers. Because
 * the qualifiers are optional, a policy can be written with its identifier alone.
 */
namespace BelmeTo.X509
{
    public class PolicyInformation : AsnSequence
    {
        private CertPolicyId policyIdentifier = new CertPolicyId();
        private AsnSequenceOf<PolicyQualifierInfo> policyQualifiers = new AsnSequenceOf<PolicyQualifierInfo>();

        public CertPolicyId PolicyIdentifier
        {
            get
            {
                return policyIdentifier;
            }
        }

        public AsnSequenceOf<PolicyQualifierInfo> PolicyQualifiers
        {
            get
            {
                return policyQualifiers;
            }
        }

        public PolicyInformation()
        {
            policyQualifiers.SetAsOptional();
            members.Add(policyIdentifier);
            members.Add(policyQualifiers);
        }
    }
}
