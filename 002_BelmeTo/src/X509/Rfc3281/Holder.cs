/*
 * Holder is a sequence of three optional ways to identify the holder: a base certificate issuer
 * and serial, a set of general names, or an object digest. The fields are explicitly tagged [0],
 * [1] and [2]. Because all three are optional, an empty Holder sequence is accepted by the field
 * rules set here.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class Holder : AsnSequence {
        
        private BelmeTo.CMS.IssuerSerial baseCertificateID;
        
        private GeneralNames entityName;
        
        private ObjectDigestInfo objectDigestInfo;
        
        public BelmeTo.CMS.IssuerSerial BaseCertificateID {
            get {
                return this.baseCertificateID;
            }
        }
        
        public GeneralNames EntityName {
            get {
                return this.entityName;
            }
        }
        
        public ObjectDigestInfo ObjectDigestInfo {
            get {
                return this.objectDigestInfo;
            }
        }
        
        public Holder() {
            this.baseCertificateID = new BelmeTo.CMS.IssuerSerial();
            this.entityName = new GeneralNames();
            this.objectDigestInfo = new ObjectDigestInfo();
            this.baseCertificateID.SetAsOptional();
            this.entityName.SetAsOptional();
            this.objectDigestInfo.SetAsOptional();
            // Explicit tags wrap each field's whole encoding. This matters for GeneralNames and
            // ObjectDigestInfo, whose own tags stay inside the wrapper.
            this.baseCertificateID.SetExplicitTagged(AsnClass.Context_Specific, 0);
            this.entityName.SetExplicitTagged(AsnClass.Context_Specific, 1);
            this.objectDigestInfo.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(this.baseCertificateID);
            members.Add(this.entityName);
            members.Add(this.objectDigestInfo);
        }
    }
}
