using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// IssuerSerial ::= SEQUENCE {
    ///   issuer GeneralNames,
    ///   serialNumber CertificateSerialNumber,
    ///   issuerUID UniqueIdentifier OPTIONAL }
    /// </pre>
    /// </summary>
    public class IssuerSerial : AsnSequence
    {
        private GeneralNames issuer = new GeneralNames();
        public GeneralNames Issuer
        {
            get { return issuer; }
        }
        private CertificateSerialNumber serialNumber = new CertificateSerialNumber();
        public CertificateSerialNumber SerialNumber
        {
            get { return serialNumber; }
        }
        /// <summary>
        /// issuerUID has no public accessor.
        /// </summary>
        private UniqueIdentifier issuerUID = new UniqueIdentifier();

        public IssuerSerial()
            : base()
        {
            // It is marked optional before being added, so an absent UID is left out of the
            // sequence.
            issuerUID.SetAsOptional();
            members.Add(issuer);
            members.Add(serialNumber);
            members.Add(issuerUID);
        }
    }
}
