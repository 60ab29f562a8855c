/*
 * Pairs a qualifier OID with a qualifier of any type kept as raw bytes, in that member order.
 * Encode only defers to the base sequence encoding.
 */
namespace BelmeTo.X509
{
    public class PolicyQualifierInfo : AsnSequence
    {
        // PolicyQualifierId
        private PolicyQualifierId policyQualifierId = new PolicyQualifierId();
        private AsnOpenType qualifier = new AsnOpenType();

        public PolicyQualifierId PolicyQualifierId
        {
            get
            {
                return policyQualifierId;
            }
        }

        public AsnOpenType Qualifier
        {
            get
            {
                return qualifier;
            }
        }

        public override byte[] Encode()
        {
            return base.Encode();
        }

        public PolicyQualifierInfo()
        {
            members.Add(policyQualifierId);
            members.Add(qualifier);
        }
    }
}
