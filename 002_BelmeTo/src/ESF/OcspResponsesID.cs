/*
 * Refers to an OCSP response by a required OcspIdentifier and an optional OtherHash of the
 * response, registered identifier first.
 */
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class OcspResponsesID : AsnSequence
    {
        private OcspIdentifier ocspIdentifier = new OcspIdentifier();

        public OcspIdentifier OcspIdentifier
        {
            get { return ocspIdentifier; }
        }
        private OtherHash ocspRepHash = new OtherHash();
        public OtherHash OcspRepHash
        {
            get { return ocspRepHash; }
        }
        public OcspResponsesID()
            : base()
        {
            // Optional, so an entry may name a response by its identifier alone.
            ocspRepHash.SetAsOptional();
            members.Add(ocspIdentifier);
            members.Add(ocspRepHash);
        }
    }
}
