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
        Custom
    }
}
