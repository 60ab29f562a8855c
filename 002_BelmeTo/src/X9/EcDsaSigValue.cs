/*
 * Holds the r and s big integers of an ECDSA signature as two members, r first.
 */
namespace BelmeTo.X9
{
    public class EcDsaSigValue:AsnSequence
    {
        private AsnBigInteger r = new AsnBigInteger();
        private AsnBigInteger s = new AsnBigInteger();

        public AsnBigInteger R
        {
            get
            {
                return r;
            }
        }
        public AsnBigInteger S
        {
            get
            {
                return s;
            }
        }

        public EcDsaSigValue()
        {
            members.Add(r);
            members.Add(s);
        }


    }
}
