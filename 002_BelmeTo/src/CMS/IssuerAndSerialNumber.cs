namespace BelmeTo.CMS
{
    /// <summary>
    /// Issuer name then serial number of a certificate.
    /// </summary>
    public class IssuerAndSerialNumber : AsnSequence
    {
        private Name issuer = new Name();
        public Name Issuer
        {
            get { return issuer; }
        }
        private CertificateSerialNumber serialNumber = new CertificateSerialNumber();
        public CertificateSerialNumber SerialNumber
        {
            get { return serialNumber; }
        }

        public IssuerAndSerialNumber()
            : base()
        {
            // Members encode in the order they are added: issuer, then serial number. Swapping
            // them changes the encoding.
            members.Add(issuer);
            members.Add(serialNumber);
        }
    }
}
