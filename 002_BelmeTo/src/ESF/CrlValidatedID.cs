/*
 * Refers to a validated CRL by a required hash and an optional CrlIdentifier, registered hash
 * first.
 */
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CrlValidatedID : AsnSequence
    {
        private OtherHash crlHash = new OtherHash();
        public OtherHash CrlHash
        {
            get { return crlHash; }
        }
        private CrlIdentifier crlIdentifier = new CrlIdentifier();
        public CrlIdentifier CrlIdentifier
        {
            get { return crlIdentifier; }
        }

        public CrlValidatedID()
            : base()
        {
            // Without an identifier the entry rests on the hash alone.
            crlIdentifier.SetAsOptional();
            members.Add(crlHash);
            members.Add(crlIdentifier);
        }
    }
}
