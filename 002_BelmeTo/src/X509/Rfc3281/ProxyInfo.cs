/*
 * ProxyInfo is a sequence of Targets elements with no extra behaviour.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class ProxyInfo : AsnSequenceOf<Targets> {
        
        public ProxyInfo() {
        }
    }
}
