/*
 * RevokedInfo is a sequence holding the required revocation time and an optional reason code.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class RevokedInfo : AsnSequence {
        
        private AsnGeneralizedTime revocationTime;
        
        private CRLReason revocationReason;
        
        public AsnGeneralizedTime RevocationTime {
            get {
                return this.revocationTime;
            }
        }
        
        public CRLReason RevocationReason {
            get {
                return this.revocationReason;
            }
        }
        
        public RevokedInfo() {
            this.revocationTime = new AsnGeneralizedTime();
            this.revocationReason = new CRLReason();
            this.revocationReason.SetAsOptional();
            // The reason is explicitly tagged [0]: the tag wraps the reason's own encoding. It is
            // decoded only if that context tag follows the time.
            this.revocationReason.SetExplicitTagged(AsnClass.Context_Specific, 0);
            members.Add(this.revocationTime);
            members.Add(this.revocationReason);
        }
    }
}
