namespace BelmeTo
{
    /// <summary>
    /// X.520 attribute type OIDs.
    /// </summary>
    public static class X520Attributes
    {
        public const string CommonName = "2.5.4.3";
    }
}
