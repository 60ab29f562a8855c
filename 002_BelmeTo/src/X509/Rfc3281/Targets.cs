/*
 * Models targets as a sequence of Target entries, unchanged.
 */
namespace BelmeTo.X509.Rfc3281
{
    public class Targets : AsnSequenceOf<Target>
    {
        public Targets():base()
        {

        }
    }
}
