/*
 * PKIStatus is an ASN.1 integer whose status codes are named in the nested Flags class.
 */
namespace BelmeTo.X509 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class PKIStatus : AsnInteger {
        
        public PKIStatus() {
        }
        
        /// <summary>
        /// The named codes run from 0 to 5. This class does not reject values outside that range.
        /// </summary>
        public static class Flags {
            
            public static int Granted = 0;
            
            public static int GrantedWithMods = 1;
            
            public static int Rejection = 2;
            
            public static int Waiting = 3;
            
            public static int RevocationWarning = 4;
            
            public static int RevocationNotification = 5;
        }
    }
}
