namespace CalvoTec
{
    /// <summary>
    /// Represents the revocation type used durring document validation.
    /// </summary>
    public enum RevocationType
    {
        /// <summary>
        /// Crl
        /// </summary>
        Crl = 0,
        /// <summary>
        /// Ocsp
        /// </summary>
        Ocsp = 1
    }
}
