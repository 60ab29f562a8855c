namespace ZalneRio.Config
{
    /// <summary>
    /// LocalStore is zero, so a default-initialised setting checks the local store.
    /// </summary>
    public enum CrlCheckOption
    {
        LocalStore = 0,
        Eshs,
        Service,
        Custom,

        /// <summary>
        /// CRLs already saved in the signature or archive, with no download.
        /// </summary>
        OfflineSavedData,

        // Spellings other parts use for the same options.
        Store = LocalStore,
        ESHS = Eshs,
        WebService = Service,
        Offline = OfflineSavedData,
        OFFLINE = OfflineSavedData
    }
}
