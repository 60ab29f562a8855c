namespace BelmeTo.X509
{
    /// <summary>
    /// CRLReason codes (RFC 5280 5.3.1); 7 is not used.
    /// </summary>
    public enum CRLReasonFlags
    {
        unspecified = 0,
        keyCompromise = 1,
        cACompromise = 2,
        affiliationChanged = 3,
        superseded = 4,
        cessationOfOperation = 5,
        certificateHold = 6,
        removeFromCRL = 8,
        privilegeWithdrawn = 9,
        aACompromise = 10
    }
}
