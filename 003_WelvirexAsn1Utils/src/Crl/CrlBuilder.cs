/*
 * Declares an internal class that holds no state and has only a parameterless constructor.
 */
namespace Welvirex.Asn1Utils.Crl
{
    class CrlBuilder
    {
        public CrlBuilder() { }
    }
}
