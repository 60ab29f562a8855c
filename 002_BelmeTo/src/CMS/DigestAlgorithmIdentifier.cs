namespace BelmeTo.CMS
{
    /// <summary>
    /// Identifies a message digest algorithm and its parameters.
    /// </summary>
    public class DigestAlgorithmIdentifier : AlgorithmIdentifier
    {
        public DigestAlgorithmIdentifier()
            : base()
        { }
    }
}
