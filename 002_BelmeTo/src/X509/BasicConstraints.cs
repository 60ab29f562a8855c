/*
 * Holds the CA flag, created as false, and an optional path length limit, added in that order.
 * Both getters hand out the member objects, so values are set in place.
 */
namespace BelmeTo.X509
{
    // BasicConstraints ::= SEQUENCE {
    // cA                      BOOLEAN DEFAULT FALSE,
    // pathLenConstraint       INTEGER (0..MAX) OPTIONAL }
    public class BasicConstraints : AsnSequence
    {
        private AsnBool cA = new AsnBool(false);
        private AsnInteger pathLenConstraint = new AsnInteger();

        public AsnBool CA
        {
            get
            {
                return cA;
            }
        }

        public AsnInteger PathLenConstraint
        {
            get
            {
                return pathLenConstraint;
            }
        }



        public BasicConstraints()
        {
            pathLenConstraint.SetAsOptional();
            members.Add(cA);
            members.Add(pathLenConstraint);
        }
    }
}
