namespace ZalneRio
{
    /// <summary>
    /// Desteklenen DSA Key types
    /// </summary>
    public enum DsaKeyGenTypes
    {
        /// <summary>
        /// Each name pairs a key size with the digest used with it.
        /// </summary>
        Dsa1024withSha1,
        Dsa2048withSha224,
        Dsa3072withSha256,

        // FIPS 186 p/q sizes 1024/160, the same as Dsa1024withSha1.
        FipsPnq1024Q160N = Dsa1024withSha1
    }
}
