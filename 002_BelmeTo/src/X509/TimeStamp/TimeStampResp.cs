/*
 * TimeStampResp is a time-stamp response: a required status info followed by an optional
 * time-stamp token. The status comes first, and the token may be absent, for example when the
 * status rejects the request.
 */
namespace BelmeTo.X509.TimeStamp {
    using BelmeTo;
    using BelmeTo.X509;
    
    
    /// <remarks/>
    public class TimeStampResp : AsnSequence {
        
        private PKIStatusInfo status;
        
        private TimeStampToken timeStampToken;
        
        public TimeStampResp() {
            this.status = new PKIStatusInfo();
            this.timeStampToken = new TimeStampToken();
            this.timeStampToken.SetAsOptional();
            members.Add(this.status);
            members.Add(this.timeStampToken);
        }
        
        public PKIStatusInfo Status {
            get {
                return this.status;
            }
        }
        
        public TimeStampToken TimeStampToken {
            get {
                return this.timeStampToken;
            }
        }
    }
}
