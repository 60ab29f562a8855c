/*
 * Models certificate values as a sequence of Certificate objects, unchanged.
 */
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class CertificateValues : AsnSequenceOf<Certificate>
    {
        public CertificateValues()
            : base()
        {
        }
    }
}
