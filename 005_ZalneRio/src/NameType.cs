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
        description = 13,

        // Spellings other parts use for the same attributes.
        CommonName = commonName,
        CN = commonName,
        COMMON_NAME = commonName,
        Surname = surname,
        SerialNumber = serialNumber,
        SERIALNUMBER = serialNumber,
        SERIAL_NUMBER = serialNumber,
        // The identity/tax number of Turkish certificates is carried in serialNumber.
        TaxNumber = serialNumber,
        CountryName = countryName,
        Country = countryName,
        COUNTRY_NAME = countryName,
        C = countryName,
        LocalityName = localityName,
        Locality = localityName,
        LOCALITY_NAME = localityName,
        StateOrProvinceName = stateOrProvinceName,
        State = stateOrProvinceName,
        STATE_OR_PROVINCE_NAME = stateOrProvinceName,
        StreetAddress = streetAddress,
        Street = streetAddress,
        STREET = streetAddress,
        OrganizationName = organizationName,
        Organization = organizationName,
        ORGANIZATION_NAME = organizationName,
        O = organizationName,
        OrganizationalUnitName = organizationalUnitName,
        OrganizationalUnit = organizationalUnitName,
        OrganizationUnit = organizationalUnitName,
        ORGANIZATIONAL_UNIT_NAME = organizationalUnitName,
        OU = organizationalUnitName,
        Department = organizationalUnitName,
        Title = title,
        TITLE = title,
        Description = description,
        // Display names: the common name, which holds name and surname in personal certificates.
        NameAndSurname = commonName,
        FriendlyName = commonName,
        RFC2554 = commonName,

        /// <summary>
        /// Not an attribute: the whole name as "CN=..,O=..,C=.." (last RDN first).
        /// </summary>
        DistinguishedName = 100
    }
}
