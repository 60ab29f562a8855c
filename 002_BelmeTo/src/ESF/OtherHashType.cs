namespace BelmeTo.ESF
{
    /// <summary>
    /// OtherHash alternatives; the values are their universal tag numbers.
    /// </summary>
    public enum OtherHashType
    {
        OtherHashValue = 4,
        OtherHashAlgAndValue = 16,

        OtherHash = OtherHashAlgAndValue
    }
}
