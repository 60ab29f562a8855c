/*
 * Signals a CMS signing failure, and every instance carries ErrorCode 3 (CmsSigningError).
 */
namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Class CmsSigningException.
    /// </summary>
    public class CmsSigningException : PdfSigningException
    {
        #region · Public constructors ·

        /// <summary>
        /// With no details, the message is the code's looked-up text followed by ". " and nothing
        /// else.
        /// </summary>
        public CmsSigningException() : this(string.Empty)
        { }

        public CmsSigningException(string details) : base(StatusCode.CmsSigningError, details)
        { }
        #endregion
    }
}
