namespace SeltaTo.Flags {
    /// <summary>
    /// Sertifika tipleri (CK_CERTIFICATE_TYPE).
    /// </summary>
    public enum CKC : uint {
        X_509 = 0
    }
}
