namespace BelmeTo.X509
{
    /// <summary>
    /// DistributionPointName alternatives; the values are their context tag numbers.
    /// </summary>
    public enum DistributionPointNameType
    {
        GeneralNames = 0,
        RelativeDistinguishedName = 1,

        // RFC 5280 spellings.
        fullName = GeneralNames,
        nameRelativeToCRLIssuer = RelativeDistinguishedName
    }
}
