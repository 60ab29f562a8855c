/*
 * ObjectDigestInfo is a sequence of a digested-object kind, an optional other-type OID, a digest
 * algorithm identifier and the digest bits. It is used inside Holder and TargetCert.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class ObjectDigestInfo : AsnSequence {
        
        private DigestedObjectType digestedObjectType;
        
        private AsnOid otherObjectTypeID;
        
        private AlgorithmIdentifier digestAlgorithm;
        
        private AsnBitString objectDigest;
        
        public DigestedObjectType DigestedObjectType {
            get {
                return this.digestedObjectType;
            }
        }
        
        public AsnOid OtherObjectTypeID {
            get {
                return this.otherObjectTypeID;
            }
        }
        
        public AlgorithmIdentifier DigestAlgorithm {
            get {
                return this.digestAlgorithm;
            }
        }
        
        public AsnBitString ObjectDigest {
            get {
                return this.objectDigest;
            }
        }
        
        public ObjectDigestInfo() {
            // DigestedObjectType is an enumeration. Its integer is mapped to the flags enum, and
            // it throws if the code cannot be mapped.
            this.digestedObjectType = new DigestedObjectType();
            this.otherObjectTypeID = new AsnOid();
            this.digestAlgorithm = new AlgorithmIdentifier();
            this.objectDigest = new AsnBitString();
            // Only the OID is optional, and it is untagged. An absent OID is recognised because
            // the next element is an AlgorithmIdentifier sequence instead of an OID.
            this.otherObjectTypeID.SetAsOptional();
            members.Add(this.digestedObjectType);
            members.Add(this.otherObjectTypeID);
            members.Add(this.digestAlgorithm);
            members.Add(this.objectDigest);
        }
    }
}
