namespace ZalneRio.Config
{
    public enum DigestAlgorithmTypes
    {
        /// <summary>
        /// UNKNOWN is -1 so the zero value stays SHA1; MD5 jumps to 6, and the two members after it
        /// follow as 7 and 8.
        /// </summary>
        UNKNOWN = -1,

        /// SHA-1 alg.
        SHA1,

        /// SHA-224 alg.
        SHA224,

        /// SHA-256 alg.
        SHA256,

        /// RIPEMD-160
        RIPEMD160,

        /// MD5
        MD5 = 6,

        /// SHA-384 alg.
        SHA384,

        /// SHA-512 alg.
        SHA512,

        // Spellings other parts use for the same algorithms.
        Md5 = MD5,
        Sha1 = SHA1,
        Sha224 = SHA224,
        Sha256 = SHA256,
        SHA2_512 = SHA512
    }
}
