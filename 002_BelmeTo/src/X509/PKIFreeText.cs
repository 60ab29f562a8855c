/*
 * PKIFreeText is a sequence of UTF-8 strings with no extra behaviour.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class PKIFreeText : AsnSequenceOf<AsnUtf8String> {
        
        public PKIFreeText() {
        }
    }
}
