namespace BelmeTo.X509
{
    /// <summary>
    /// OCSP ResponderID alternatives; the values are their context tag numbers.
    /// </summary>
    public enum ResponderIdType
    {
        name = 1,
        keyHash = 2,

        ByKey = keyHash
    }
}
