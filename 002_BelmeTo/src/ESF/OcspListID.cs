/*
 * Holds a sequence of OcspResponsesID entries as the single member of a sequence.
 */
using BelmeTo;
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class OcspListID : AsnSequence
    {
        private AsnSequenceOf<OcspResponsesID> ocspResponses = new AsnSequenceOf<OcspResponsesID>();
        public AsnSequenceOf<OcspResponsesID> OcspResponses
        {
            get { return ocspResponses; }
        }

        public OcspListID()
            : base()
        {
            members.Add(ocspResponses);
        }
    }
}
