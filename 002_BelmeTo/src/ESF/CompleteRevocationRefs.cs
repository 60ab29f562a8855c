/*
 * Models complete revocation references as a sequence of CrlOcspRef entries, unchanged.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class CompleteRevocationRefs : AsnSequenceOf<CrlOcspRef>
    {
        public CompleteRevocationRefs()
            : base()
        {
        }
    }
}
