/*
 * TargetCert is a sequence of a required issuer-and-serial reference to the target certificate, an
 * optional target name and optional digest info.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class TargetCert : AsnSequence {
        
        private BelmeTo.CMS.IssuerSerial targetCertificate;
        
        private GeneralName targetName;
        
        private ObjectDigestInfo certDigestInfo;
        
        public BelmeTo.CMS.IssuerSerial TargetCertificate {
            get {
                return this.targetCertificate;
            }
        }
        
        public GeneralName TargetName {
            get {
                return this.targetName;
            }
        }
        
        public ObjectDigestInfo CertDigestInfo {
            get {
                return this.certDigestInfo;
            }
        }
        
        public TargetCert() {
            this.targetCertificate = new BelmeTo.CMS.IssuerSerial();
            this.targetName = new GeneralName();
            this.certDigestInfo = new ObjectDigestInfo();
            // The two optional fields are untagged. An absent name is recognised by GeneralName's
            // choice tags, and an absent digest by ObjectDigestInfo's sequence tag.
            this.targetName.SetAsOptional();
            this.certDigestInfo.SetAsOptional();
            members.Add(this.targetCertificate);
            members.Add(this.targetName);
            members.Add(this.certDigestInfo);
        }
    }
}
