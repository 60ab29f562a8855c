/*
 * Models complete certificate references as a sequence of OtherCertID entries.
 */
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class CompleteCertificateRefs : AsnSequenceOf<OtherCertID>
    {
        public CompleteCertificateRefs()
            : base()
        {
        }
    }
}
