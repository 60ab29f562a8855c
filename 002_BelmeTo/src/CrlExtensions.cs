namespace BelmeTo
{
    /// <summary>
    /// CRL extension OIDs (RFC 5280).
    /// </summary>
    public static class CrlExtensions
    {
        public const string AuthorityKeyIdentifier = "2.5.29.35";
        public const string CrlNumber = "2.5.29.20";
    }
}
