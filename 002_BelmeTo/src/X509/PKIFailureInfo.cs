/*
 * PKIFailureInfo is an ASN.1 bit string, with named masks for reading or setting failure reasons
 * through its integer value.
 */
namespace BelmeTo.X509 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class PKIFailureInfo : AsnBitString {
        
        public PKIFailureInfo() {
        }
        
        /// <summary>
        /// Each mask is a power of two, so several reasons can be combined with bitwise OR. Values
        /// that fall between the named masks, such as 2 or 8, have no name here.
        /// </summary>
        public static class Flags {
            
            public static long BadAlg = 1;
            
            public static long BadRequest = 4;
            
            public static long BadDataFormat = 32;
            
            public static long TimeNotAvailable = 16384;
            
            public static long UnacceptedPolicy = 32768;
            
            public static long UnacceptedExtension = 65536;
            
            public static long AddInfoNotAvailable = 131072;
            
            public static long SystemFailure = 33554432;
        }
    }
}
