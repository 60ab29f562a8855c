namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when the tag read from the data is not the tag the type expects.
    /// </summary>
    public class AsnUnmatchException : AsnException
    {
        public AsnUnmatchException(string message)
            : base(message)
        { }

        public AsnUnmatchException(AsnTag found, AsnTag expected)
            : base("Unexpected tag " + found + ", expected " + expected)
        { }
    }
}
