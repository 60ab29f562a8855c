namespace BelmeTo.X509
{
    /// <summary>
    /// OCSPResponseStatus values (RFC 6960); 4 is not used.
    /// </summary>
    public enum OCSPResponseStatusFlags
    {
        successful = 0,
        malformedRequest = 1,
        internalError = 2,
        tryLater = 3,
        sigRequired = 5,
        unauthorized = 6,

        Successful = successful
    }
}
