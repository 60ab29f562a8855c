namespace BelmeTo.X509
{
    /// <summary>
    /// DisplayText alternatives; the values are their universal tag numbers.
    /// </summary>
    public enum DisplayTextType
    {
        Utf8String = 12,
        IA5String = 22,
        VisibleString = 26,
        BmpString = 30
    }
}
