namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when the content octets do not form a valid value.
    /// </summary>
    public class AsnInvalidData : AsnException
    {
        public AsnInvalidData()
            : base("Invalid data")
        { }
    }
}
