namespace BelmeTo
{
    /// <summary>
    /// Algorithm and attribute OIDs.
    /// </summary>
    public static class CryptographicOids
    {
        public const string SHA1 = "1.3.14.3.2.26";
        public const string SHA256 = "2.16.840.1.101.3.4.2.1";
        public const string SHA1_RSA = "1.2.840.113549.1.1.5";
        /// <summary>id-aa-signingCertificate (RFC 2634)</summary>
        public const string SIGNING_CERT = "1.2.840.113549.1.9.16.2.12";
        /// <summary>id-aa-signingCertificateV2 (RFC 5035)</summary>
        public const string SIGNING_CERTv2 = "1.2.840.113549.1.9.16.2.47";
    }
}
