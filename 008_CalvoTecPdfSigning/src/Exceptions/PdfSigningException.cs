namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Class PdfSigningException.
    /// </summary>
    public abstract class PdfSigningException : System.Exception
    {
        #region · Properties ·

        /// <summary>
        /// The status code.
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Returns the numeric enum value, so 1 means InvalidPdfFormat and 999 means UnknownError;
        /// it is set once in the constructor.
        /// </summary>
        public int ErrorCode
        {
            get { return statusCode; }
        }
        #endregion

        #region · Public constructors ·
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSigningException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        public PdfSigningException(StatusCode statusCode) : this(statusCode, string.Empty)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSigningException"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="details">The details.</param>
        public PdfSigningException(StatusCode statusCode, string details) :
            base(string.Format("{0}. {1}", ErrorMessages.GetErrorMessage(statusCode), details))
        {
            // Stored as an int, not as StatusCode, so ErrorCode exposes the raw number to callers.
            this.statusCode = (int)statusCode;
        }

        #endregion
    }
}
