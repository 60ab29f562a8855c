/*
 * Groups references to revocation data as three optional members: a CRL list, an OCSP list and
 * other references.
 */
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CrlOcspRef : AsnSequence
    {
        private CRLListID crlids = new CRLListID();
        public CRLListID Crlids
        {
            get { return crlids; }
        }
        private OcspListID ocspids = new OcspListID();
        public OcspListID Ocspids
        {
            get { return ocspids; }
        }
        private OtherRevRefs otherRev = new OtherRevRefs();
        public OtherRevRefs OtherRev
        {
            get { return otherRev; }
        }

        public CrlOcspRef()
            : base()
        {
            crlids.SetAsOptional();
            ocspids.SetAsOptional();
            otherRev.SetAsOptional();
            // Each member gets its own context-specific tag, [0] to [2]; because every member is
            // optional, these tags are what tell one present member from another.
            crlids.SetExplicitTagged(AsnClass.Context_Specific, 0);
            ocspids.SetExplicitTagged(AsnClass.Context_Specific, 1);
            otherRev.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(crlids);
            members.Add(ocspids);
            members.Add(otherRev);
        }
    }
}
