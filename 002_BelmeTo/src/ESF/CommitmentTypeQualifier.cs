/*
 * Pairs a commitment type identifier with a qualifier held as an open type; both are required and
 * registered in that order.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CommitmentTypeQualifier : AsnSequence
    {
        private CommitmentTypeIdentifier commitmentTypeIdentifier = new CommitmentTypeIdentifier();
        public CommitmentTypeIdentifier CommitmentTypeIdentifier
        {
            get { return commitmentTypeIdentifier; }
        }
        /// <summary>
        /// The qualifier is held as an AsnOpenType rather than a fixed class, so its content is not
        /// tied to one type here.
        /// </summary>
        private AsnOpenType qualifier = new AsnOpenType();
        public AsnOpenType Qualifier
        {
            get { return qualifier; }
        }

        public CommitmentTypeQualifier()
            : base()
        {
            members.Add(commitmentTypeIdentifier);
            members.Add(qualifier);
        }
    }
}
