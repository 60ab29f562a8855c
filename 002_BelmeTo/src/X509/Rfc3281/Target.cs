/*
 * Target is a choice that supports only one alternative, TargetCert, stored under type number 16.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class Target : AsnChoice {
        
        public Target() {
        }
        
        protected override void SetType(AsnTag tmp) {
            // The read tag is ignored, and every decoded target is recorded as type 16.
            this.type = 16;
        }
        
        protected override AsnType CreateExpectedAsnObject(AsnTag tmp) {
            return new TargetCert();
        }
        
        public override void SetValueAndType(AsnType asnValue, int type) {
            // Both the requested type and the value's own tag number must be 16. If type is not
            // 16, the exception is thrown before asnValue is touched.
            if (type != 16 || asnValue.Tag.TagNumber != 16) {
                throw new Exception("Only TargetCert is supported for Target!");
            }
            
            this.type = 16;
            this.value = asnValue;
        }
    }
}
