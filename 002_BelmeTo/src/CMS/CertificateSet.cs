namespace BelmeTo.CMS
{
    /// <summary>
    /// SET OF CertificateChoices.
    /// </summary>
    public class CertificateSet : AsnSetOf<CertificateChoices>
    {
        public CertificateSet()
            : base()
        { }
    }
}
