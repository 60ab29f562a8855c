namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when a value, an index or the end of the data is out of range.
    /// </summary>
    public class AsnOutofRangeException : AsnException
    {
        public AsnOutofRangeException()
            : base("Value is out of range")
        { }
    }
}
