namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class TSAPolicyId : AsnOid {
        
        public TSAPolicyId() {
        }
    }
}
