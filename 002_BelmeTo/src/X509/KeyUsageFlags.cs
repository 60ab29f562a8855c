namespace BelmeTo.X509
{
    /// <summary>
    /// KeyUsage bits (RFC 5280 4.2.1.3) as they read through AsnBitString.ValueAsInteger, where
    /// bit 0 (digitalSignature) is the least significant.
    /// </summary>
    public enum KeyUsageFlags
    {
        DigitalSignature = 0x1,
        NonRepudiation = 0x2,
        KeyEncipherment = 0x4,
        DataEncipherment = 0x8,
        KeyAgreement = 0x10,
        KeyCertSign = 0x20,
        CrlSign = 0x40,
        EncipherOnly = 0x80,
        DecipherOnly = 0x100
    }
}
