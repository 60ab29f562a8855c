namespace SeltaTo.Flags {
    /// <summary>
    /// Mekanizma tipleri (CK_MECHANISM_TYPE).
    /// </summary>
    public enum CKM : uint {
        /// <summary>
        /// Values are the PKCS #11 mechanism numbers, so members must keep their values rather than
        /// their order.
        /// </summary>
        RSA_PKCS_KEY_PAIR_GEN = 0x0000,
        RSA_PKCS = 0x0001,
        RSA_X_509 = 0x0003,
        DSA_KEY_PAIR_GEN = 0x0010,
        DSA = 0x0011,
        DES3_KEY_GEN = 0x0131,
        DES3_CBC = 0x0133,
        MD5 = 0x0210,
        SHA_1 = 0x0220,
        SHA256 = 0x0250,
        SHA224 = 0x0255,
        SHA384 = 0x0260,
        SHA512 = 0x0270,
        EC_KEY_PAIR_GEN = 0x1040,
        ECDSA = 0x1041,
        AES_KEY_GEN = 0x1080,
        AES_CBC_PAD = 0x1085
    }
}
