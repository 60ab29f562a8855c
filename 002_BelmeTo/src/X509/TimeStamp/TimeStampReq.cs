/*
 * TimeStampReq is a request to a time-stamping service. It holds a version, the message imprint to
 * stamp, an optional policy, an optional nonce, a flag asking for the certificate and optional
 * extensions. The constructor builds the six fields, sets their options and tags, and adds them to
 * members in field order.
 */
namespace BelmeTo.X509.TimeStamp {
    using System;
    using BelmeTo;
    using BelmeTo.X509;
    
    
    /// <remarks/>
    public class TimeStampReq : AsnSequence {
        
        private AsnInteger version;
        
        private MessageImprint messageImprint;
        
        private TSAPolicyId reqPolicy;
        
        /// <summary>
        /// The nonce here is an AsnBigInteger, while the nonce in TSTInfo is an AsnInteger.
        /// </summary>
        private AsnBigInteger nonce;
        
        private AsnBool certReq;
        
        private Extensions extensions;
        
        public AsnInteger Version {
            get {
                return this.version;
            }
        }
        
        public MessageImprint MessageImprint {
            get {
                return this.messageImprint;
            }
        }
        
        public TSAPolicyId ReqPolicy {
            get {
                return this.reqPolicy;
            }
        }
        
        public AsnBigInteger Nonce {
            get {
                return this.nonce;
            }
        }
        
        public AsnBool CertReq {
            get {
                return this.certReq;
            }
        }
        
        public Extensions Extensions {
            get {
                return this.extensions;
            }
        }
        
        public TimeStampReq() {
            this.version = new AsnInteger();
            this.messageImprint = new MessageImprint();
            this.reqPolicy = new TSAPolicyId();
            this.nonce = new AsnBigInteger();
            // certReq starts at false and is not marked optional, so leaving it out rests on
            // AsnBool's default handling.
            this.certReq = new AsnBool(false);
            this.extensions = new Extensions();
            // Extensions use an implicit [0] tag, which replaces their sequence tag. This keeps
            // them distinct from the untagged fields before them.
            this.extensions.SetImplicitTagged(AsnClass.Context_Specific, 0);
            this.extensions.SetAsOptional();
            // The policy OID and the nonce are optional and untagged. An absent policy is detected
            // by an integer or boolean tag appearing where an OID was expected.
            this.reqPolicy.SetAsOptional();
            this.nonce.SetAsOptional();
            members.Add(this.version);
            members.Add(this.messageImprint);
            members.Add(this.reqPolicy);
            members.Add(this.nonce);
            members.Add(this.certReq);
            members.Add(this.extensions);
        }
    }
}
