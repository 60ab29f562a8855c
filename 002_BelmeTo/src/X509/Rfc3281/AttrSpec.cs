/*
 * AttrSpec is a sequence of OIDs used by AAControls' attribute lists.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttrSpec : AsnSequenceOf<AsnOid> {
        
        public AttrSpec() {
        }
    }
}
