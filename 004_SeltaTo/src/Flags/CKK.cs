namespace SeltaTo.Flags {
    /// <summary>
    /// Anahtar tipleri (CK_KEY_TYPE).
    /// </summary>
    public enum CKK : uint {
        RSA = 0x00,
        DSA = 0x01,
        EC = 0x03,
        DES3 = 0x15,
        AES = 0x1F
    }
}
