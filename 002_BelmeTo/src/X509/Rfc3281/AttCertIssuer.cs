namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttCertIssuer : AsnChoice {
        
        /// <summary>
        /// Only a V2Form is ever produced or reported, whatever tag was read.
        /// </summary>
        public AttCertIssuer() {
        }
        
        /// <remarks/>
        public AttCertIssuerType Type {
            get {
                return AttCertIssuerType.v2Form;
            }
        }
        
        protected override void SetType(AsnTag tmp) {
            // The type is fixed at 16, the universal SEQUENCE tag, whatever tag was read.
            this.type = 16;
        }
        
        /// <summary>
        /// seçili tipe göre oluşturulmuş asn.1 nesnesi döndürür
        /// </summary>
        protected override AsnType CreateExpectedAsnObject(AsnTag tmp) {
            return new V2Form();
        }
        
        /// <summary>
        /// asn.1 nesnesinin değeri ve tipini tanımlar
        /// </summary>
        public override void SetValueAndType(AsnType asnValue, int type) {
            // The argument's type is ignored; any value is stored as type 16 without a check.
            this.value = asnValue;
            this.type = 16;
        }
    }
}
