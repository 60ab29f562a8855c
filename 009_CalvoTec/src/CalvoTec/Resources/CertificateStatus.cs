namespace CalvoTec.Resources
{
    /// <summary>
    /// Display names of the certificate statuses an OCSP response reports (RFC 6960).
    /// </summary>
    internal static class CertificateStatus
    {
        internal const string Good = "Good";
        internal const string Revoked = "Revoked";
        internal const string Unknown = "Unknown";
    }
}
