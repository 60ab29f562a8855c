namespace ZalneRio
{
    /// <summary>
    /// desteklenen mask generation algoritmaları
    /// </summary>
    public enum MaskGenAlgorithmType
    {
        /// <summary>
        /// Only one mask generation function is listed.
        /// </summary>
        MGF1
    }
}
