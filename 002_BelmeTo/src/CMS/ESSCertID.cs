namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// ESSCertID ::= SEQUENCE {
    ///   certHash Hash,  -- SHA-1 of the whole certificate
    ///   issuerSerial IssuerSerial OPTIONAL }
    /// </pre>
    /// </summary>
    public class ESSCertID : AsnSequence
    {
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

        public ESSCertID()
            : base()
        {
            issuerSerial.SetAsOptional();
            members.Add(certHash);
            members.Add(issuerSerial);
        }
    }
}
