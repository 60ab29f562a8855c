/*
 * Holds a sequence of CrlValidatedID entries, reachable through Crls, as the only member of a
 * sequence.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CRLListID : AsnSequence
    {
        private AsnSequenceOf<CrlValidatedID> crls = new AsnSequenceOf<CrlValidatedID>();
        public AsnSequenceOf<CrlValidatedID> Crls
        {
            get { return crls; }
        }

        public CRLListID()
            : base()
        {
            members.Add(crls);
        }
    }
}
