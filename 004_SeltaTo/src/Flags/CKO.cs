namespace SeltaTo.Flags {
    /// <summary>
    /// Nesne sınıfları (CK_OBJECT_CLASS).
    /// </summary>
    public enum CKO : uint {
        DATA = 0,
        CERTIFICATE = 1,
        PUBLIC_KEY = 2,
        PRIVATE_KEY = 3,
        SECRET_KEY = 4
    }
}
