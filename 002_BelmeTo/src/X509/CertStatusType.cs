namespace BelmeTo.X509
{
    /// <summary>
    /// OCSP CertStatus alternatives; the values are their context tag numbers.
    /// </summary>
    public enum CertStatusType
    {
        Good = 0,
        Revoked = 1,
        Unknown = 2
    }
}
