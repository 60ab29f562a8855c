/*
 * Catch-all signing exception with ErrorCode 999 (UnknownError), set apart from the 0–4 values the
 * other StatusCode members use.
 */
namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Class UnknownErrorException.
    /// </summary>
    public class UnknownErrorException : PdfSigningException
    {
        #region · Public constructors ·

        public UnknownErrorException() : this(string.Empty)
        { }

        public UnknownErrorException(string details) : base(StatusCode.UnknownError, details)
        { }
        #endregion
    }
}
