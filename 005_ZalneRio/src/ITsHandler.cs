namespace ZalneRio
{

    /// <summary>
    /// Set Data and Digestor first, call Process, then read GetAttributeValue.
    /// </summary>
    public interface ITsHandler
    {
        /// <summary>
        /// ITsHandler implementing classlara timestamp üretmek için gerekli data
        /// </summary>
        byte[] Data { set; }
        /// <summary>
        /// ITsHandler implementing classlara timestamp üretmek için gerekli Digest
        /// </summary>
        IDigest Digestor { get; set; }
        /// <summary>
        /// TS üretir 
        /// </summary>
        /// <returns></returns>
        Result Process();
        /// <summary>
        /// TS üretildikten sonra attribute value byte array 
        /// </summary>
        /// <returns></returns>
        byte[] GetAttributeValue();
    }
}
