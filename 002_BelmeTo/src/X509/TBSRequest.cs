/*
 * TBSRequest is the to-be-signed body of a status request: version, optional requestor name, the
 * list of single requests and optional extensions. The constructor tags the version [0], the
 * requestor [1] and the extensions [2], all explicitly, and adds the four fields to members in
 * order.
 */
namespace BelmeTo.X509 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class TBSRequest : AsnSequence {
        
        private AsnVersion version;
        
        private GeneralName requestorName;
        
        private AsnSequenceOf<Request> requestList;
        
        private Extensions requestExtensions;
        
        public AsnVersion Version {
            get {
                return this.version;
            }
        }
        
        public GeneralName RequestorName {
            get {
                return this.requestorName;
            }
        }
        
        public AsnSequenceOf<Request> RequestList {
            get {
                return this.requestList;
            }
        }
        
        public Extensions RequestExtensions {
            get {
                return this.requestExtensions;
            }
        }
        
        public TBSRequest() {
            // The version starts at 0. Unlike ResponseData, this class keeps the base sequence
            // decoding, with no flag that records an absent version.
            this.version = new AsnVersion(0);
            this.requestorName = new GeneralName();
            this.requestList = new AsnSequenceOf<Request>();
            this.requestExtensions = new Extensions();
            this.requestorName.SetAsOptional();
            this.requestExtensions.SetAsOptional();
            this.version.SetExplicitTagged(AsnClass.Context_Specific, 0);
            // The requestor name is a choice, so it is wrapped with an explicit tag. The required
            // request list stays untagged.
            this.requestorName.SetExplicitTagged(AsnClass.Context_Specific, 1);
            this.requestExtensions.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(this.version);
            members.Add(this.requestorName);
            members.Add(this.requestList);
            members.Add(this.requestExtensions);
        }
    }
}
