namespace BelmeTo.X509
{
    /// <summary>
    /// On simple field of a certificate which is optional
    /// </summary>
    /// <remarks>
    /// This holds value of an Asn.1 oid
    /// </remarks>
    public class CertPolicyId : AsnOid
    {
    }
}
