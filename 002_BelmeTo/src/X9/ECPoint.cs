/*
 * An elliptic curve point held as an octet string.
 */
namespace BelmeTo.X9
{
    public class ECPoint : AsnOctetString
    {
        public ECPoint()
        {
        }
    }
}
