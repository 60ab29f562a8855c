/*
 * Signature is a sequence of a signature algorithm identifier, the signature bits and an optional
 * list of certificates explicitly tagged [0].
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class Signature : AsnSequence {
        
        private AlgorithmIdentifier signatureAlgorithm;
        
        private AsnBitString signature;
        
        private AsnSequenceOf<Certificate> certs;
        
        public AlgorithmIdentifier SignatureAlgorithm {
            get {
                return this.signatureAlgorithm;
            }
        }
        
        /// <summary>
        /// The property is named Signature1 because C# does not allow a member to share its
        /// enclosing type's name.
        /// </summary>
        public AsnBitString Signature1 {
            get {
                return this.signature;
            }
        }
        
        public AsnSequenceOf<Certificate> Certs {
            get {
                return this.certs;
            }
        }
        
        public Signature() {
            this.signatureAlgorithm = new AlgorithmIdentifier();
            this.signature = new AsnBitString();
            this.certs = new AsnSequenceOf<Certificate>();
            this.certs.SetAsOptional();
            // Only the certificate list is tagged. When it is absent, the sequence ends after the
            // bit string.
            this.certs.SetExplicitTagged(AsnClass.Context_Specific, 0);
            members.Add(this.signatureAlgorithm);
            members.Add(this.signature);
            members.Add(this.certs);
        }
    }
}
