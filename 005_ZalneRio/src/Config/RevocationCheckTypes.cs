namespace ZalneRio.Config
{
    public enum RevocationCheckTypes
    {
        /// <summary>
        /// Plain numbered choices, not bit flags; OcspAndCrlCheck is its own value.
        /// </summary>
        OcspCheck = 0,
        CrlCheck = 1,
        OcspAndCrlCheck = 2,

        // Spellings other parts use for the same checks.
        OCSP = OcspCheck,
        Ocsp = OcspCheck,
        CRL = CrlCheck,
        Crl = CrlCheck,
        CRL_OCSP = OcspAndCrlCheck,
        OcspCrl = OcspAndCrlCheck
    }
}
