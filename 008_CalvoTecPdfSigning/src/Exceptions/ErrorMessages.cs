/*
 * Maps each StatusCode to a fixed English message, filled once by the static constructor and only
 * read afterwards. Codes not in the table yield an empty string rather than an exception.
 */
using System.Collections.Generic;

namespace CalvoTec.PdfSigning.Exceptions
{
    public static class ErrorMessages
    {
        static Dictionary<StatusCode, string> messages;

        static ErrorMessages()
        {
            messages = new Dictionary<StatusCode, string>();
            messages.Add(StatusCode.Success, "Successful");
            messages.Add(StatusCode.InvalidPdfFormat, "Invalid pdf format");
            messages.Add(StatusCode.InvalidCertificateFormat, "Invalid certificate format");
            messages.Add(StatusCode.UnknownPdfError, "An unknown Pdf exception has occured");
            messages.Add(StatusCode.CmsSigningError, "An exception has occured during cms signing");
            messages.Add(StatusCode.UnknownError, "Unknown error occured during the operation");
        }

        public static string GetErrorMessage(StatusCode statusCode)
        {
            // The ContainsKey guard makes a code with no entry, such as an integer cast to
            // StatusCode, return string.Empty instead of throwing KeyNotFoundException.
            if(messages.ContainsKey(statusCode))
            {
                return messages[statusCode];
            }

            return string.Empty;
        }
    }
}
