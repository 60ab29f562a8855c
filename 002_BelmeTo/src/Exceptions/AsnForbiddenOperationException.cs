namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Thrown when an operation is not allowed in the current state, e.g. an explicit tag over an implicit one.
    /// </summary>
    public class AsnForbiddenOperationException : AsnException
    {
        public AsnForbiddenOperationException()
            : base("Operation is not allowed")
        { }
    }
}
