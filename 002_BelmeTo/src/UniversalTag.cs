namespace BelmeTo
{
    /// <summary>
    /// Universal tag numbers (X.680).
    /// </summary>
    public enum UniversalTag
    {
        Sequence = 16,
        Set = 17,
        UTF8String = 12,
        PrintableString = 19,
        IA5String = 22,
        GeneralizedTime = 24,
        BMPString = 30
    }
}
