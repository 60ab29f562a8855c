namespace ZalneRio
{
    /// <summary>
    /// Describes how an INTEGER format type, either signed or unsigned INTEGER.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// The numeric values are fixed, so stored or compared values keep their meaning.
        /// </summary>
        Signed = 0,    // signed INTEGER
        Unsigned = 1,  // unsigned INTEGER
    }
}
