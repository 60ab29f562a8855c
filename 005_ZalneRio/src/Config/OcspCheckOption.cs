namespace ZalneRio.Config
{
    public enum OcspCheckOption
    {
        /// <summary>
        /// In the two combined members the source named first is tried first.
        /// </summary>
        OnlyLocalStore = 0,
        OnlyEshs,
        LocalStoreAndEshs,
        EshsAndLocalStore,

        // Spellings other parts use for the same options.
        LocalStoreOnly = OnlyLocalStore,
        EshsOnly = OnlyEshs,
        LocalFirst = LocalStoreAndEshs,
        EshsFirst = EshsAndLocalStore
    }
}
