namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when an element marked obsolete is met.
    /// </summary>
    public class AsnObsoleteException : AsnException
    {
        public AsnObsoleteException()
            : base("Element is obsolete")
        { }
    }
}
