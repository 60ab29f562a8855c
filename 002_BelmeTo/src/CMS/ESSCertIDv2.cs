using BelmeTo.Pkcs1;

namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// ESSCertIDv2 ::= SEQUENCE {
    ///   hashAlgorithm AlgorithmIdentifier DEFAULT {algorithm id-sha256},
    ///   certHash Hash,
    ///   issuerSerial IssuerSerial OPTIONAL }
    /// </pre>
    /// When the hash algorithm is absent HashAlgorithm.Algorithm.Value is null, meaning SHA-256;
    /// SHA-256 without parameters is left out when encoding.
    /// </summary>
    public class ESSCertIDv2 : AsnSequence
    {
        private HashAlgorithm hashAlgorithm;
        public HashAlgorithm HashAlgorithm
        {
            get { return hashAlgorithm; }
        }
        private AsnOctetString certHash = new AsnOctetString();
        public AsnOctetString CertHash
        {
            get { return certHash; }
        }
        private IssuerSerial issuerSerial = new IssuerSerial();
        public IssuerSerial IssuerSerial
        {
            get { return issuerSerial; }
        }

        public ESSCertIDv2()
            : base()
        {
            HashAlgorithm def = new HashAlgorithm();
            def.Algorithm.Value = CryptographicOids.SHA256;
            hashAlgorithm = new HashAlgorithm(def);
            hashAlgorithm.SetAsOptional();
            issuerSerial.SetAsOptional();
            members.Add(hashAlgorithm);
            members.Add(certHash);
            members.Add(issuerSerial);
        }
    }
}
