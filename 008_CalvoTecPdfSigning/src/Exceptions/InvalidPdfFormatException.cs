/*
 * Signals an invalid PDF format, and both constructors end at the base with InvalidPdfFormat, so
 * ErrorCode is always 1.
 */
namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Class InvalidPdfFormatException.
    /// Implements the <see cref="CalvoTec.PdfSigning.Exceptions.PdfSigningException" />
    /// </summary>
    /// <seealso cref="CalvoTec.PdfSigning.Exceptions.PdfSigningException" />
    public class InvalidPdfFormatException : PdfSigningException
    {
        #region · Public constructors ·

        /// <summary>
        /// Chains with an empty string, so the message stops right after the ". " separator.
        /// </summary>
        public InvalidPdfFormatException() : this(string.Empty)
        { }
        public InvalidPdfFormatException(string details) : base(StatusCode.InvalidPdfFormat, details)
        { }

        #endregion
    }
}
