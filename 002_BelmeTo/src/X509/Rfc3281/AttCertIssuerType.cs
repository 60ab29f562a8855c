namespace BelmeTo.X509.Rfc3281
{
    /// <summary>
    /// AttCertIssuer alternatives; only v2Form ([0]) is supported.
    /// </summary>
    public enum AttCertIssuerType
    {
        v2Form = 0
    }
}
