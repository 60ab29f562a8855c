/*
 * TSTInfo is the content of a time-stamp token. It holds the version, policy OID, message imprint,
 * serial number and generation time, plus optional accuracy, an ordering flag, an optional nonce,
 * an optional TSA name and optional extensions. The constructor builds all ten fields, marks four
 * of them optional and tags two, then adds them to members in field order. Every field has a
 * getter, and there are no setters.
 */
namespace BelmeTo.X509 {
    using System;
    using BelmeTo;
    using BelmeTo.Exceptions;
    
    
    /// <remarks/>
    public class TSTInfo : AsnSequence {
        
        private AsnInteger version;
        
        private TSAPolicyId policy;
        
        private MessageImprint messageImprint;
        
        private AsnInteger serialNumber;
        
        private AsnGeneralizedTime genTime;
        
        private Accuracy accuracy;
        
        private AsnBool ordering;
        
        private AsnInteger nonce;
        
        private GeneralName tsa;
        
        private Extensions extensions;
        
        public TSTInfo() {
            // The version and serial integers start with no value. They must be filled before
            // encoding or by decoding.
            this.version = new AsnInteger();
            this.policy = new TSAPolicyId();
            this.messageImprint = new MessageImprint();
            this.serialNumber = new AsnInteger();
            this.genTime = new AsnGeneralizedTime();
            this.accuracy = new Accuracy();
            // Ordering starts at false and is not marked optional. Whether a false value is
            // omitted falls to AsnBool's default handling.
            this.ordering = new AsnBool(false);
            this.nonce = new AsnInteger();
            this.tsa = new GeneralName();
            this.extensions = new Extensions();
            // Accuracy, nonce, TSA and extensions are the optional fields. Accuracy, the nonce and
            // the ordering boolean are untagged, so they are recognised by their universal types.
            this.accuracy.SetAsOptional();
            this.nonce.SetAsOptional();
            this.tsa.SetAsOptional();
            this.extensions.SetAsOptional();
            // The TSA name is a GeneralName choice, so it gets an explicit [0] tag. Extensions use
            // an implicit [1] tag, which replaces their own sequence tag.
            this.tsa.SetExplicitTagged(AsnClass.Context_Specific, 0);
            this.extensions.SetImplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.version);
            members.Add(this.policy);
            members.Add(this.messageImprint);
            members.Add(this.serialNumber);
            members.Add(this.genTime);
            members.Add(this.accuracy);
            members.Add(this.ordering);
            members.Add(this.nonce);
            members.Add(this.tsa);
            members.Add(this.extensions);
        }
        
        public AsnInteger Version {
            get {
                return this.version;
            }
        }
        
        public TSAPolicyId Policy {
            get {
                return this.policy;
            }
        }
        
        public MessageImprint MessageImprint {
            get {
                return this.messageImprint;
            }
        }
        
        public AsnInteger SerialNumber {
            get {
                return this.serialNumber;
            }
        }
        
        public AsnGeneralizedTime GenTime {
            get {
                return this.genTime;
            }
        }
        
        public Accuracy Accuracy {
            get {
                return this.accuracy;
            }
        }
        
        public AsnBool Ordering {
            get {
                return this.ordering;
            }
        }
        
        public AsnInteger Nonce {
            get {
                return this.nonce;
            }
        }
        
        public GeneralName Tsa {
            get {
                return this.tsa;
            }
        }
        
        public Extensions Extensions {
            get {
                return this.extensions;
            }
        }
    }
}
