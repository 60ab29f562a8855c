/*
 * Signals a certificate whose format could not be used, and both constructors pass
 * InvalidCertificateFormat to the base, so ErrorCode is always 2.
 */
namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Class InvalidCertificateFormatException.
    /// Implements the <see cref="CalvoTec.PdfSigning.Exceptions.PdfSigningException" />
    /// </summary>
    public class InvalidCertificateFormatException : PdfSigningException
    {
        #region · Public constructors ·
        public InvalidCertificateFormatException() : this(string.Empty)
        { }

        /// <summary>
        /// The base builds the message as "&lt;text for code 2&gt;. &lt;details&gt;".
        /// </summary>
        public InvalidCertificateFormatException(string details) : base(StatusCode.InvalidCertificateFormat, details)
        { }
        #endregion
    }
}
