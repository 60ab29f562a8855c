/*
 * SecurityCategory is a sequence pairing an OID, implicitly tagged [0], with an open-type value,
 * explicitly tagged [1].
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class SecurityCategory : AsnSequence {
        
        private AsnOid type;
        
        private AsnOpenType value;
        
        public AsnOid Type {
            get {
                return this.type;
            }
        }
        
        public AsnOpenType Value {
            get {
                return this.value;
            }
        }
        
        public SecurityCategory() {
            this.type = new AsnOid();
            this.value = new AsnOpenType();
            this.type.SetImplicitTagged(AsnClass.Context_Specific, 0);
            // The value is an open type whose own tag must survive, so it is wrapped with an
            // explicit tag instead of having its tag replaced.
            this.value.SetExplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.type);
            members.Add(this.value);
        }
    }
}
