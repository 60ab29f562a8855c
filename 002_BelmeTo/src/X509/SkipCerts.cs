/*
 * An integer count, built either empty or from an int value.
 */
namespace BelmeTo.X509
{
    public class SkipCerts : AsnInteger
    {
        public SkipCerts()
        { }

        public SkipCerts(int i)
            :base(i)
        { }
    }
}
