namespace CalvoTec.Resources
{
    /// <summary>
    /// Display names of the extended key usage purposes (RFC 5280, 4.2.1.12).
    /// </summary>
    internal static class ExtendedKeyUsage
    {
        internal const string serverAuth = "Server Authentication";
        internal const string clientAuth = "Client Authentication";
        internal const string codeSigning = "Code Signing";
        internal const string emailProtection = "E-mail Protection";
        internal const string timeStamping = "Time Stamping";
        internal const string OCSPSigning = "OCSP Signing";
    }
}
