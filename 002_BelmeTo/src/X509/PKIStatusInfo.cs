/*
 * PKIStatusInfo is an ASN.1 sequence made of a required PKIStatus, an optional free-text
 * explanation and optional failure-reason bits.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class PKIStatusInfo : AsnSequence {
        
        private PKIStatus status;
        
        private PKIFreeText statusString;
        
        private PKIFailureInfo failInfo;
        
        public PKIStatus Status {
            get {
                return this.status;
            }
        }
        
        public PKIFreeText StatusString {
            get {
                return this.statusString;
            }
        }
        
        public PKIFailureInfo FailInfo {
            get {
                return this.failInfo;
            }
        }
        
        public PKIStatusInfo() {
            this.status = new PKIStatus();
            this.statusString = new PKIFreeText();
            this.failInfo = new PKIFailureInfo();
            // No field here is tagged. An absent statusString or failInfo must be recognised by
            // its own universal tag, the sequence-of or bit-string tag.
            this.statusString.SetAsOptional();
            this.failInfo.SetAsOptional();
            members.Add(this.status);
            members.Add(this.statusString);
            members.Add(this.failInfo);
        }
    }
}
