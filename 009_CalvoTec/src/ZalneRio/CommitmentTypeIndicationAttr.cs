/*
 * Exposes a CommitmentTypeIndication as an attribute whose value is its encoding. The indication
 * can come from a ready object, from a commitment type identifier string, or be left unset and
 * assigned later through the property.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    public class CommitmentTypeIndicationAttr : Pkcs9Attribute
    {
        private CommitmentTypeIndication commitmentTypeIndication;

        public CommitmentTypeIndication CommitmentTypeIndication
        {
            get { return commitmentTypeIndication; }
            set { commitmentTypeIndication = value; }
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.16"; }
        }


        /// <summary>
        /// The indication is encoded on every read. With the parameterless constructor, the
        /// property must be assigned first, because the field is null until then.
        /// </summary>
        protected override byte[] Value
        {
            get { return commitmentTypeIndication.Encode(); }
        }

        public CommitmentTypeIndicationAttr()
        { }

        public CommitmentTypeIndicationAttr(CommitmentTypeIndication cti)
        {
            commitmentTypeIndication = cti;
        }

        public CommitmentTypeIndicationAttr(string cti)
        {
            this.commitmentTypeIndication = new CommitmentTypeIndication();
            this.commitmentTypeIndication.CommitmentTypeId.Value = cti;
        }
    }
}
