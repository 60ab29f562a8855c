namespace ZalneRio
{
    /// <summary>
    /// Unknown is pinned to 999 so that new codes can be added before it without shifting its
    /// value.
    /// </summary>
    public enum ResultCode
    {
        Successful,
        Error,
        InComplete,
        Unknown = 999
    }
}
