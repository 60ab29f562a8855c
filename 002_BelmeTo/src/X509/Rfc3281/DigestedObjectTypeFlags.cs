namespace BelmeTo.X509.Rfc3281
{
    /// <summary>
    /// ObjectDigestInfo digestedObjectType values (RFC 3281).
    /// </summary>
    public enum DigestedObjectTypeFlags
    {
        publicKey = 0,
        publicKeyCert = 1,
        otherObjectTypes = 2
    }
}
