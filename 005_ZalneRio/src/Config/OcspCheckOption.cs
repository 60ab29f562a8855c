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
        EshsAndLocalStore
    }
}
