namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when a length field is malformed or longer than the data left.
    /// </summary>
    public class AsnInvalidLengthValue : AsnException
    {
        public AsnInvalidLengthValue()
            : base("Invalid length")
        { }
    }
}
