/*
 * Identifies a CRL by its issuer name, its issue time as a UTC time and an optional CRL number,
 * registered in that order.
 */
using BelmeTo.CMS;
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class CrlIdentifier : AsnSequence
    {
        private Name crlissuer = new Name();
        public Name Crlissuer
        {
            get { return crlissuer; }
        }
        private AsnUtcTime crlIssuedTime = new AsnUtcTime();
        public AsnUtcTime CrlIssuedTime
        {
            get { return crlIssuedTime; }
        }
        private AsnInteger crlNumber = new AsnInteger();
        public AsnInteger CrlNumber
        {
            get { return crlNumber; }
        }

        public CrlIdentifier()
            : base()
        {
            // The CRL number is the only optional member; the issuer and issue time are not marked
            // optional.
            crlNumber.SetAsOptional();
            members.Add(crlissuer);
            members.Add(crlIssuedTime);
            members.Add(crlNumber);
        }
    }
}
