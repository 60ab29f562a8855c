/*
 * AttCertValidityPeriod is a sequence of two required generalized times, the start and end of
 * validity.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttCertValidityPeriod : AsnSequence {
        
        private AsnGeneralizedTime notBeforeTime;
        
        private AsnGeneralizedTime notAfterTime;
        
        public AsnGeneralizedTime NotBeforeTime {
            get {
                return this.notBeforeTime;
            }
        }
        
        public AsnGeneralizedTime NotAfterTime {
            get {
                return this.notAfterTime;
            }
        }
        
        public AttCertValidityPeriod() {
            this.notBeforeTime = new AsnGeneralizedTime();
            this.notAfterTime = new AsnGeneralizedTime();
            // Both fields have the same universal type and no tags, so only their order separates
            // them: the not-before time comes first.
            members.Add(this.notBeforeTime);
            members.Add(this.notAfterTime);
        }
    }
}
