/*
 * Holds the three big integers p, q and g, added as members in that order. Getters expose the
 * member objects so callers set their values in place.
 */
using BelmeTo.X9;

namespace BelmeTo.X9
{
    public class DssParms:AsnSequence
    {
        private AsnBigInteger p = new AsnBigInteger();
        private AsnBigInteger q = new AsnBigInteger();
        private AsnBigInteger g = new AsnBigInteger();


        public AsnBigInteger P
        {
            get
            {
                return p;
            }
        }
        public AsnBigInteger Q
        {
            get
            {
                return q;
            }
        }
        public AsnBigInteger G
        {
            get
            {
                return g;
            }
        }

        public DssParms()
        {
            members.Add(p);
            members.Add(q);
            members.Add(g);
        }
    }
}
