/*
 * AttCertVersion is an integer that starts out holding the constant V2.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttCertVersion : AsnInteger {
        
        public const System.Int32 V2 = 1;
        
        public AttCertVersion() {
            // 1 is the same value as V2.
            this.Value = 1;
        }
    }
}
