namespace SeltaTo.Flags {
    /// <summary>
    /// Sabit değerler.
    /// </summary>
    public static class Consts {
        /// <summary>
        /// Geçersiz nesne/oturum handle değeri.
        /// </summary>
        public const uint CK_INVALID_HANDLE = 0;
    }
}
