namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// SignerInfo ::= SEQUENCE {
    ///   version CMSVersion,
    ///   sid SignerIdentifier,
    ///   digestAlgorithm DigestAlgorithmIdentifier,
    ///   signedAttrs [0] IMPLICIT SignedAttributes OPTIONAL,
    ///   signatureAlgorithm SignatureAlgorithmIdentifier,
    ///   signature SignatureValue,
    ///   unsignedAttrs [1] IMPLICIT UnsignedAttributes OPTIONAL }
    /// </pre>
    /// </summary>
    public class SignerInfo : AsnSequence
    {
        private AsnInteger version = new AsnInteger();
        public AsnInteger Version
        {
            get { return version; }
        }
        private SignerIdentifier sid = new SignerIdentifier();
        public SignerIdentifier Sid
        {
            get { return sid; }
        }
        private DigestAlgorithmIdentifier digestAlgorithm = new DigestAlgorithmIdentifier();
        public DigestAlgorithmIdentifier DigestAlgorithm
        {
            get { return digestAlgorithm; }
        }
        private SignedAttributes signedAttrs = new SignedAttributes();
        public SignedAttributes SignedAttrs
        {
            get { return signedAttrs; }
        }
        private SignatureAlgorithmIdentifier signatureAlgorithm = new SignatureAlgorithmIdentifier();
        public SignatureAlgorithmIdentifier SignatureAlgorithm
        {
            get { return signatureAlgorithm; }
        }
        /// <summary>
        /// The signature bytes are held as an OCTET STRING without further structure.
        /// </summary>
        private AsnOctetString signature = new AsnOctetString();
        public AsnOctetString Signature
        {
            get { return signature; }
        }
        private UnsignedAttributes unsignedAttrs = new UnsignedAttributes();
        public UnsignedAttributes UnsignedAttrs
        {
            get { return unsignedAttrs; }
        }

        public SignerInfo()
            : base()
        {
            // Both attribute sets are optional and share one element type. Only the [0] and [1]
            // tags tell them apart when decoding.
            signedAttrs.SetAsOptional();
            signedAttrs.SetImplicitTagged(AsnClass.Context_Specific, 0);
            unsignedAttrs.SetAsOptional();
            unsignedAttrs.SetImplicitTagged(AsnClass.Context_Specific, 1);
            // The order of adding is the field order. Inserting or moving a member shifts the
            // whole encoding.
            members.Add(version);
            members.Add(sid);
            members.Add(digestAlgorithm);
            members.Add(signedAttrs);
            members.Add(signatureAlgorithm);
            members.Add(signature);
            members.Add(unsignedAttrs);
        }
    }
}
