namespace CalvoTec.TimeStamp
{
    /// <summary>
    /// Contains identifiers for supported TimeStamp types.
    /// </summary>
    public enum TimeStampType
    {
        /// <summary>
        /// Signature level time stamp.
        /// </summary>
        Signature = 1,
        /// <summary>
        /// CAdES_X type 1 time stamp.
        /// </summary>
        CAdES_X_T1 = 2,
        /// <summary>
        /// CAdES_X type 2 time stamp.
        /// </summary>
        CAdES_X_T2 = 3,
        /// <summary>
        /// Archive level time stamp.
        /// </summary>
        Archive = 4,
        /// <summary>
        /// Sign document time stamp.
        /// </summary>
        Content = 5,
        /// <summary>
        /// None time stamp.
        /// </summary>
        None = 6
    }
}
