namespace ZalneRio
{
    /// <summary>
    /// Özet algoritmaları için gereken garanti bilgilerini tutar
    /// </summary>
    public interface IDigest
    {
        /// <summary>
        /// The identifier recorded for this digest in CMS structures.
        /// </summary>
        BelmeTo.CMS.DigestAlgorithmIdentifier Algorithm { get; }
        byte[] Digest(byte[] data);
        /// <summary>
        /// Output length of Digest, in bytes.
        /// </summary>
        int DigestLength { get; }
    }
}
