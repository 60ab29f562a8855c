/*
 * Models the security object version as an integer with the constant V0 = 0.
 */
using BelmeTo;

namespace BelmeTo.ICAO
{
    public class LDSSecurityObjectVersion : AsnInteger
    {
        public const int V0 = 0;

        public LDSSecurityObjectVersion():base()
        {

        }
    }
}
