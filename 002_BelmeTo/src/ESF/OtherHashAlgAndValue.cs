/*
 * Pairs an AlgorithmIdentifier with an OtherHashValue, both required and registered algorithm
 * first; SignaturePolicyIdentifier also uses this type for its policy hash.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class OtherHashAlgAndValue : AsnSequence
    {
        private AlgorithmIdentifier hashAlgorithm = new AlgorithmIdentifier();
        public AlgorithmIdentifier HashAlgorithm
        {
            get { return hashAlgorithm; }
        }
        private OtherHashValue hashValue = new OtherHashValue();
        public OtherHashValue HashValue
        {
            get { return hashValue; }
        }

        public OtherHashAlgAndValue()
            : base()
        {
            members.Add(hashAlgorithm);
            members.Add(hashValue);
        }
    }
}
