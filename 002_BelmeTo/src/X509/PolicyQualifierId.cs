namespace BelmeTo.X509
{
    /// <summary>
    /// On simple field of a certificate which is optional.
    /// </summary>
    /// <remarks>
    /// This is identical to CertPolicyId. This reduplication
    /// was made because of PKIX restrictions on
    /// PolicyQualifierId.
    /// </remarks>
    public class PolicyQualifierId : AsnOid
    {
    }
}
