/*
 * MessageImprint is an ASN.1 sequence of a hash algorithm identifier followed by the hashed
 * message bytes. Both fields are required and untagged.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class MessageImprint : AsnSequence {
        
        private AlgorithmIdentifier hashAlgorithm;
        
        private AsnOctetString hashedMessage;
        
        public AlgorithmIdentifier HashAlgorithm {
            get {
                return this.hashAlgorithm;
            }
        }
        
        public AsnOctetString HashedMessage {
            get {
                return this.hashedMessage;
            }
        }
        
        public MessageImprint() {
            this.hashAlgorithm = new AlgorithmIdentifier();
            this.hashedMessage = new AsnOctetString();
            // The algorithm is added first, so it is read and written before the octet string.
            members.Add(this.hashAlgorithm);
            members.Add(this.hashedMessage);
        }
    }
}
