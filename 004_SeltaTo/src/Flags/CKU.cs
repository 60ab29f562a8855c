namespace SeltaTo.Flags {
    /// <summary>
    /// Oturum açan kullanıcı tipi (CK_USER_TYPE); CRYPTO_OFFICER ve CRYPTO_USER üretici değerleridir.
    /// </summary>
    public enum CKU : uint {
        SO = 0,
        USER = 1,
        CONTEXT_SPECIFIC = 2,
        CRYPTO_OFFICER = USER,
        CRYPTO_USER = 0x80000001
    }
}
