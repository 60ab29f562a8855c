/*
 * ClassList is an ASN.1 bit string of classification levels, with named masks in Flags.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class ClassList : AsnBitString {
        
        public ClassList() {
        }
        
        /// <summary>
        /// Sets the bits from an integer mask. For example, passing Flags.unaclassified (2) sets
        /// only that one bit.
        /// </summary>
        public ClassList(long valueAsInteger) {
            ValueAsInteger = valueAsInteger;
        }
        
        /// <summary>
        /// Each mask is a distinct power of two from 1 to 32, so masks can be OR-ed together.
        /// </summary>
        public static class Flags {
            
            public static long unmarked = 1;
            
            public static long unaclassified = 2;
            
            public static long restricted = 4;
            
            public static long confidential = 8;
            
            public static long secret = 16;
            
            public static long topSecret = 32;
        }
    }
}
