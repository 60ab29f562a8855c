namespace ZalneRio
{
    /// <summary>
    /// X.500 REC 12.1.0.4
    /// </summary>
    public enum NameType
    {
        /// <summary>
        /// Each value is the last arc of its 2.5.4 attribute oid, e.g. commonName = 3 for 2.5.4.3.
        /// </summary>
        commonName = 3,
        surname = 4,
        serialNumber = 5,
        countryName = 6,
        localityName = 7,
        stateOrProvinceName = 8,
        streetAddress = 9,
        organizationName = 10,
        organizationalUnitName = 11,
        title = 12,
        description = 13
    }
}
