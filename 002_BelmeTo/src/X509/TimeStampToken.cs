/*
 * TimeStampToken is a CMS ContentInfo with no extra behaviour.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class TimeStampToken : BelmeTo.CMS.ContentInfo {
        
        public TimeStampToken() {
        }
    }
}
