/*
 * AttributeCertificate is the outer signed structure: certificate info, then the signature
 * algorithm identifier, then the signature bits. All three are required and untagged.
 * CertifiedAttributes inherits this layout unchanged.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class AttributeCertificate : AsnSequence {
        
        private AttributeCertificateInfo acinfo;
        
        private AlgorithmIdentifier signatureAlgorithm;
        
        private AsnBitString signatureValue;
        
        public AttributeCertificateInfo Acinfo {
            get {
                return this.acinfo;
            }
        }
        
        public AlgorithmIdentifier SignatureAlgorithm {
            get {
                return this.signatureAlgorithm;
            }
        }
        
        public AsnBitString SignatureValue {
            get {
                return this.signatureValue;
            }
        }
        
        public AttributeCertificate() {
            this.acinfo = new AttributeCertificateInfo();
            this.signatureAlgorithm = new AlgorithmIdentifier();
            // The signature is a bit string holding signature bytes over the info member.
            this.signatureValue = new AsnBitString();
            members.Add(this.acinfo);
            members.Add(this.signatureAlgorithm);
            members.Add(this.signatureValue);
        }
    }
}
