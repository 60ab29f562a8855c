namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when a value that has not been set is encoded or read.
    /// </summary>
    public class AsnUninitializedException : AsnException
    {
        public AsnUninitializedException()
            : base("Value is not set")
        { }
    }
}
