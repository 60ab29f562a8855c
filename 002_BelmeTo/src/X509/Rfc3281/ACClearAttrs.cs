/*
 * ACClearAttrs is a sequence of an issuer general name, a serial integer and a sequence of
 * attributes. All three fields are required and untagged, and they are read and written in that
 * order.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    using Attribute = BelmeTo.X509.Attribute;
    
    
    /// <remarks/>
    public class ACClearAttrs : AsnSequence {
        
        private GeneralName acIssuer;
        
        private AsnInteger acSerial;
        
        private AsnSequenceOf<Attribute> attrs;
        
        public GeneralName AcIssuer {
            get {
                return this.acIssuer;
            }
        }
        
        public AsnInteger AcSerial {
            get {
                return this.acSerial;
            }
        }
        
        public AsnSequenceOf<Attribute> Attrs {
            get {
                return this.attrs;
            }
        }
        
        public ACClearAttrs() {
            this.acIssuer = new GeneralName();
            this.acSerial = new AsnInteger();
            this.attrs = new AsnSequenceOf<Attribute>();
            members.Add(this.acIssuer);
            members.Add(this.acSerial);
            members.Add(this.attrs);
        }
    }
}
