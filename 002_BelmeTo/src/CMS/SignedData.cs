namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// SignedData ::= SEQUENCE {
    ///   version CMSVersion,
    ///   digestAlgorithms DigestAlgorithmIdentifiers,
    ///   encapContentInfo EncapsulatedContentInfo,
    ///   certificates [0] IMPLICIT CertificateSet OPTIONAL,
    ///   crls [1] IMPLICIT RevocationInfoChoices OPTIONAL,
    ///   signerInfos SignerInfos }
    /// </pre>
    /// In a ContentInfo it is the [0] EXPLICIT content: callers set that tag themselves.
    /// </summary>
    public class SignedData : AsnSequence
    {
        private AsnInteger version = new AsnInteger();
        public AsnInteger Version
        {
            get { return version; }
        }
        private DigestAlgorithmIdentifiers digestAlgorithms = new DigestAlgorithmIdentifiers();
        public DigestAlgorithmIdentifiers DigestAlgorithms
        {
            get { return digestAlgorithms; }
        }
        private EncapsulatedContentInfo encapContentInfo = new EncapsulatedContentInfo();
        public EncapsulatedContentInfo EncapContentInfo
        {
            get { return encapContentInfo; }
        }
        private CertificateSet certificates = new CertificateSet();
        public CertificateSet Certificates
        {
            get { return certificates; }
        }
        private RevocationInfoChoices crls = new RevocationInfoChoices();
        public RevocationInfoChoices Crls
        {
            get { return crls; }
        }
        private SignerInfos signerInfos = new SignerInfos();
        public SignerInfos SignerInfos
        {
            get { return signerInfos; }
        }

        public SignedData()
            : base()
        {
            // The [0] and [1] implicit tags separate the two optional sets from each other and
            // from signerInfos.
            certificates.SetAsOptional();
            certificates.SetImplicitTagged(AsnClass.Context_Specific, 0);
            crls.SetAsOptional();
            crls.SetImplicitTagged(AsnClass.Context_Specific, 1);
            // The order of adding sets the field order and must follow the ASN.1 definition above.
            members.Add(version);
            members.Add(digestAlgorithms);
            members.Add(encapContentInfo);
            members.Add(certificates);
            members.Add(crls);
            members.Add(signerInfos);
        }
    }
}
