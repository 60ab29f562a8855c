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
        P256
    }
}
