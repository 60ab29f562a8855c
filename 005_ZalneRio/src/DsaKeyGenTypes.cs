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
        Dsa3072withSha256
    }
}
