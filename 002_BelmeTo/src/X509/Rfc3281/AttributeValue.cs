/*
 * AttributeValue is an ASN.1 open type with no extra behaviour.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttributeValue : AsnOpenType {
        
        public AttributeValue() {
        }
    }
}
