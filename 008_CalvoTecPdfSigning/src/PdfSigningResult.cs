/*
 * Carries a signing outcome: a success holds the signed PDF with StatusCode.Success, while a
 * failure holds a status code, the exception's message and no PDF. Only internal constructors
 * create it, so callers receive instances from PdfSigner.
 */
using CalvoTec.PdfSigning.Exceptions;

namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// Pdf signing operation result.
    /// </summary>
    public class PdfSigningResult
    {
        private PdfSigningResult(StatusCode statusCode, bool isSuccessful, string message, byte[] signedPdf)
        {
            // The code is exposed as an int, so callers compare it against StatusCode values cast
            // to int.
            this.ResultCode = (int)statusCode;
            this.IsSuccessful = isSuccessful;
            this.Message = message;
            this.SignedPdf = signedPdf;
        }
        public int ResultCode { get; private set; }
        public bool IsSuccessful { get; private set; }
        public string Message { get; private set; }
        public byte[] SignedPdf { get; private set; }
        

        internal PdfSigningResult(StatusCode statusCode, string errorMessage)
            : this(statusCode, false, errorMessage, null)
        { }

        internal PdfSigningResult(byte[] signedPdf)
            : this(StatusCode.Success, true, "Process completed successfully!", signedPdf)
        { }


    }
}
