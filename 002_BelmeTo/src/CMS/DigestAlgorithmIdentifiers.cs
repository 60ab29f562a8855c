namespace BelmeTo.CMS
{
    /// <summary>
    /// SET OF DigestAlgorithmIdentifier.
    /// </summary>
    public class DigestAlgorithmIdentifiers : AsnSetOf<DigestAlgorithmIdentifier>
    {
        public DigestAlgorithmIdentifiers()
            : base()
        { }
    }
}
