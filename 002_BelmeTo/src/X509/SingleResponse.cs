/*
 * SingleResponse is one certificate's status entry: certificate ID, status, the time this update
 * was made, an optional next-update time and optional extensions. The constructor builds each
 * field, marks the last two optional and tags them, then adds all five to members in field order.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class SingleResponse : AsnSequence {
        
        private CertID certID;
        
        private CertStatus certStatus;
        
        /// <summary>
        /// Both times are generalized times. thisUpdate is untagged and required, while nextUpdate
        /// carries an explicit [0] tag.
        /// </summary>
        private AsnGeneralizedTime thisUpdate;
        
        private AsnGeneralizedTime nextUpdate;
        
        private Extensions singleExtensions;
        
        public CertID CertID {
            get {
                return this.certID;
            }
        }
        
        public CertStatus CertStatus {
            get {
                return this.certStatus;
            }
        }
        
        public AsnGeneralizedTime ThisUpdate {
            get {
                return this.thisUpdate;
            }
        }
        
        public AsnGeneralizedTime NextUpdate {
            get {
                return this.nextUpdate;
            }
        }
        
        public Extensions SingleExtensions {
            get {
                return this.singleExtensions;
            }
        }
        
        public SingleResponse() {
            this.certID = new CertID();
            this.certStatus = new CertStatus();
            this.thisUpdate = new AsnGeneralizedTime();
            this.nextUpdate = new AsnGeneralizedTime();
            this.singleExtensions = new Extensions();
            this.nextUpdate.SetAsOptional();
            this.singleExtensions.SetAsOptional();
            // The [0] tag is what lets the decoder tell an optional nextUpdate from the [1]-tagged
            // extensions or from the end of the sequence.
            this.nextUpdate.SetExplicitTagged(AsnClass.Context_Specific, 0);
            this.singleExtensions.SetExplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.certID);
            members.Add(this.certStatus);
            members.Add(this.thisUpdate);
            members.Add(this.nextUpdate);
            members.Add(this.singleExtensions);
        }
    }
}
