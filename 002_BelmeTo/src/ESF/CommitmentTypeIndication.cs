/*
 * Describes a commitment type as a sequence of a required identifier and an optional list of
 * qualifiers. Both are created with the object and registered as members in that order, so callers
 * fill them through the getters.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CommitmentTypeIndication : AsnSequence
    {
        private CommitmentTypeIdentifier commitmentTypeId = new CommitmentTypeIdentifier();
        public CommitmentTypeIdentifier CommitmentTypeId
        {
            get { return commitmentTypeId; }
        }
        private AsnSequenceOf<CommitmentTypeQualifier> commitmentTypeQualifier =
            new AsnSequenceOf<CommitmentTypeQualifier>();
        public AsnSequenceOf<CommitmentTypeQualifier> CommitmentTypeQualifier
        {
            get { return commitmentTypeQualifier; }
        }

        public CommitmentTypeIndication()
            : base()
        {
            // Optional, so an indication without any qualifiers is still a valid value.
            commitmentTypeQualifier.SetAsOptional();
            members.Add(commitmentTypeId);
            members.Add(commitmentTypeQualifier);
        }
    }
}
