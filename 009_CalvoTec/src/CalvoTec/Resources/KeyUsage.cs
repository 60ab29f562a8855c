namespace CalvoTec.Resources
{
    /// <summary>
    /// Display names of the key usage bits (RFC 5280, 4.2.1.3).
    /// </summary>
    internal static class KeyUsage
    {
        /// <summary>
        /// Listed in key usage bit order, from bit 0 (digitalSignature) to bit 8 (decipherOnly).
        /// </summary>
        internal const string DigitalSignature = "Digital Signature";
        internal const string NonRepudiation = "Non Repudiation";
        internal const string KeyEncipherment = "Key Encipherment";
        internal const string DataEncipherment = "Data Encipherment";
        internal const string KeyAgreement = "Key Agreement";
        internal const string KeyCertSign = "Certificate Signing";
        internal const string CRLSign = "CRL Signing";
        internal const string EncipherOnly = "Encipher Only";
        internal const string DecipherOnly = "Decipher Only";
    }
}
