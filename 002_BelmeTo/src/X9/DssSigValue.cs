/*
 * Holds the r and s big integers of a DSA signature as two members, r first.
 */
namespace BelmeTo.X9
{
    public class DssSigValue:AsnSequence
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

        public DssSigValue()
        {
            members.Add(r);
            members.Add(s);
        }


    }
}
