using System;

namespace BelmeTo.Exceptions
{
    /// <summary>
    /// Base of every error the ASN.1 library throws while encoding or decoding.
    /// </summary>
    public class AsnException : Exception
    {
        public AsnException(string message)
            : base(message)
        { }
    }
}
