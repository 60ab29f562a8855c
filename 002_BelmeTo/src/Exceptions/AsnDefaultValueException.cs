namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when a value equals its DEFAULT, so the enclosing SEQUENCE leaves it out.
    /// </summary>
    public class AsnDefaultValueException : AsnException
    {
        public AsnDefaultValueException()
            : base("Value equals its default")
        { }
    }
}
