/*
 * Builds the subject directory attributes extension from a list the caller fills. Each attribute
 * is added to one sequence in list order, and that sequence's encoding becomes the extension
 * value.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class SubjectDirectoryAttributesBuilder : ExtensionBuilder
    {
        public SubjectDirectoryAttributesBuilder(bool isCritical)
        {
            this.IsCritical = isCritical;
            this.Attributes = new List<SubjectDirectoryAttribute>();
        }

        protected override string Oid
        {
            // Standard OID of the subjectDirectoryAttributes extension.
            get { return "2.5.29.9"; }
        }

        protected override byte[] GetEncoded()
        {
            SubjectDirectoryAttributes s = new SubjectDirectoryAttributes();
            foreach (SubjectDirectoryAttribute attr in this.Attributes)
            {
                s.Add(attr.ToAsn());
            }
            return s.Encode();
        }


        public List<SubjectDirectoryAttribute> Attributes { get; private set; }
    }
}
