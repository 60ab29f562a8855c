/*
 * Accuracy is an ASN.1 sequence of three optional integers: seconds, then millis and micros. The
 * constructor builds each field, marks it optional, tags it and adds it to members, whose order is
 * the field order. Millis and micros carry implicit context tags 0 and 1. Seconds stays untagged,
 * so the three integers can still be told apart when any of them is left out.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class Accuracy : AsnSequence {
        
        private AsnInteger seconds;
        
        private AsnInteger millis;
        
        private AsnInteger micros;
        
        public Accuracy() {
            this.seconds = new AsnInteger();
            this.millis = new AsnInteger();
            this.micros = new AsnInteger();
            this.seconds.SetAsOptional();
            this.millis.SetAsOptional();
            this.micros.SetAsOptional();
            this.millis.SetImplicitTagged(AsnClass.Context_Specific, 0);
            this.micros.SetImplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.seconds);
            members.Add(this.millis);
            members.Add(this.micros);
        }
        
        public AsnInteger Seconds {
            get {
                return this.seconds;
            }
        }
        
        public AsnInteger Millis {
            get {
                return this.millis;
            }
        }
        
        public AsnInteger Micros {
            get {
                return this.micros;
            }
        }
    }
}
