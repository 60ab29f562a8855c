namespace BelmeTo.X509
{
    /// <summary>
    /// DirectoryString alternatives; the values are their universal tag numbers.
    /// </summary>
    public enum DirectoryStringType
    {
        UTF8String = 12,
        PrintableString = 19,
        TeletexString = 20,
        UniversalString = 28,
        BMPString = 30
    }
}
