/*
 * CertifiedAttributes is an AttributeCertificate with no fields or behaviour of its own.
 */
namespace BelmeTo.X509.ESF {
    using BelmeTo;
    using BelmeTo.X509.Rfc3281;

    /// <remarks/>
    public class CertifiedAttributes : AttributeCertificate {
        
        public CertifiedAttributes() {
        }
    }
}
