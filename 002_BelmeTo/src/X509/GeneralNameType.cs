namespace BelmeTo.X509
{
    /// <summary>
    /// GeneralName alternatives; the values are their context tag numbers.
    /// </summary>
    public enum GeneralNameType
    {
        otherName = 0,
        rfc822Name = 1,
        dNSName = 2,
        x400Address = 3,
        directoryName = 4,
        ediPartyName = 5,
        uniformResourceIdentifier = 6,
        iPAddress = 7,
        registeredID = 8
    }
}
