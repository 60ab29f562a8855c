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
        MD5,
        Ripemd160,

        /// <summary>
        /// The digest named by the signed document; a factory serves it as SHA-1.
        /// </summary>
        SHA_IDENTIFIED_BY_DOCUMENT,

        // Spellings other parts use for the same algorithms.
        SHA_1 = Sha1,
        SHA_224 = Sha224,
        SHA_256 = Sha256,
        SHA_384 = Sha384,
        SHA_512 = Sha512,
        Md5 = MD5
    }
}
