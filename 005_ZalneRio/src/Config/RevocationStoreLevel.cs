namespace ZalneRio.Config
{
    /// <summary>
    /// Determines how the CAdES complete-certificate-references and -revocation-refs attributes 
    /// are computed and also in which unsigned attributes the computed data will be stored.
    /// </summary>
    public enum RevocationStoreLevel
    {
        /// <summary>
        /// Neither CAdES complete-certificate-references nor complete-revocation-refs attributes will be computed
        /// </summary>
        None = 0,

        /// <summary>
        /// Requires revocation data retrieval to determine the revocation status of the signing certificate
        /// using CRLs.
        /// </summary>
        Crl = 1,

        /// <summary>
        /// Similar to the previous level but revocation data is mandatory.
        /// </summary>
        CrlMust = 2,

        /// <summary>
        /// Requires revocation data retrieval to determine the revocation status of the signing certificate
        /// using OCSP responses.
        /// </summary>
        Ocsp = 4,

        /// <summary>
        /// Similar to the previous level but revocation data is mandatory.
        /// </summary>
        OcspMust = 8,
    }
}
