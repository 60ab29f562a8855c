namespace BelmeTo.CMS
{
    /// <summary>
    /// SignerIdentifier alternatives: 0 the untagged IssuerAndSerialNumber, 1 the [0] key
    /// identifier.
    /// </summary>
    public enum SignerIdentifierType
    {
        issuerAndSerialNumber = 0,
        subjectKeyIdentifier = 1
    }
}
