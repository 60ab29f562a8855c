/*
 * Holds the two field elements a and b as octet strings and an optional seed, added as members in
 * that order. The getters expose the live member objects for filling in values.
 */
using BelmeTo.X9;

namespace BelmeTo.X9
{
    public class Curve : AsnSequence
    {
        private BelmeTo.X9.FieldElement a = new BelmeTo.X9.FieldElement();
        private BelmeTo.X9.FieldElement b = new BelmeTo.X9.FieldElement();
        private AsnOctetString seed = new AsnOctetString();

        public BelmeTo.X9.FieldElement A
        {
            get
            {
                return a;
            }
        }
        public BelmeTo.X9.FieldElement B
        {
            get
            {
                return b;
            }
        }
        public AsnOctetString Seed
        {
            get
            {
                return seed;
            }
        }

        public Curve()
        {
            seed.SetAsOptional();
            members.Add(a);
            members.Add(b);
            members.Add(seed);
        }
    }
}
