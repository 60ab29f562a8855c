namespace ZalneRio
{
    /// <summary>
    /// Currency Type for EAHB request
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>
        /// TRY
        /// </summary>
        TRY = 1,
        
        /// <summary>
        /// TRL
        /// </summary>
        TRL = 2
    }
}
