namespace CalvoTec.PdfSigning.Exceptions
{
    /// <summary>
    /// Enum StatusCode
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// The success
        /// </summary>
        Success = 0,
       
        /// <summary>
        /// Each number here is the value PdfSigningException.ErrorCode returns for the matching
        /// exception.
        /// </summary>
        InvalidPdfFormat = 1,
      
        InvalidCertificateFormat = 2,
        
        CmsSigningError = 3,
        
        UnknownPdfError = 4,
      
        /// <summary>
        /// Kept far from the small codes, so new specific codes can be added below it.
        /// </summary>
        UnknownError = 999
    }
}
