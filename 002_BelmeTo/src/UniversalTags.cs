namespace BelmeTo
{
    /// <summary>
    /// Another spelling of UniversalTag, as some callers write it.
    /// </summary>
    public enum UniversalTags
    {
        GeneralizedTime = UniversalTag.GeneralizedTime
    }
}
