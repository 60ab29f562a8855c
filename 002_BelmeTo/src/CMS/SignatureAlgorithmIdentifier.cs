namespace BelmeTo.CMS
{
    /// <summary>
    /// Identifies a signature algorithm and its parameters.
    /// </summary>
    public class SignatureAlgorithmIdentifier : AlgorithmIdentifier
    {
        public SignatureAlgorithmIdentifier()
            : base()
        { }
    }
}
