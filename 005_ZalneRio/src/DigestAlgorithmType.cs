using ZalneRio.Formating;

namespace ZalneRio
{
    /// <summary>
    /// Desteklenen algoritmarın bilgileri
    /// </summary>
    public enum DigestAlgorithmType
    {
        /// <summary>
        /// The order sets the underlying numbers, so reordering changes the values of existing
        /// members.
        /// </summary>
        Sha1,
        Sha256,
        Sha224,
        Sha384,
        Sha512,
        MD5
    }
}
