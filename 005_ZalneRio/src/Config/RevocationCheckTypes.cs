namespace ZalneRio.Config
{
    public enum RevocationCheckTypes
    {
        /// <summary>
        /// Plain numbered choices, not bit flags; OcspAndCrlCheck is its own value.
        /// </summary>
        OcspCheck = 0,
        CrlCheck = 1,
        OcspAndCrlCheck = 2
    }
}
