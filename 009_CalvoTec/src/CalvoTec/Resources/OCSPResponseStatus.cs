namespace CalvoTec.Resources
{
    /// <summary>
    /// Display names of the OCSP response statuses (RFC 6960, 4.2.1).
    /// </summary>
    internal static class OCSPResponseStatus
    {
        /// <summary>
        /// Listed in status order. Value 4 is unused in the enumeration, so it has no entry.
        /// </summary>
        internal const string successful = "Successful";
        internal const string malformedRequest = "Malformed Request";
        internal const string internalError = "Internal Error";
        internal const string tryLater = "Try Later";
        internal const string sigRequired = "Signature Required";
        internal const string unauthorized = "Unauthorized";
    }
}
