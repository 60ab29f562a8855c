namespace ZalneRio
{
    /// <summary>
    /// Key generate ederken kurvenin tipini belirlemek için
    /// </summary>
    public enum EcDsaKeyGenerationParameterType
    {
        /// <summary>
        /// Curve names; the value picks the curve for key generation.
        /// </summary>
        P224,
        P256,

        // SEC 2 names of the same curves.
        secp224r1 = P224,
        secp256r1 = P256
    }
}
