namespace BelmeTo
{
    /// <summary>
    /// Certificate extension OIDs (RFC 5280).
    /// </summary>
    public static class CertificateExtensions
    {
        public const string CRLDistributionPoints = "2.5.29.31";
    }
}
