// PdfSigner.Sign reports its failures as result codes (1 invalid PDF, 3 CMS error) instead of throwing.
using CalvoTec.PdfSigning;
using Security.Tests.Helpers;
using Xunit;
using ZalneRio;

namespace Security.Tests.P008
{
    public class PdfSigningErrorTests
    {
        [Fact]
        public void Sign_reports_an_invalid_pdf_and_a_failed_cms_as_codes()
        {
            var certificate = new CertificateInfo(StandInServerFixture.Shared.Signer.Certificate.GetEncoded());
            var p = new PdfSigningParams { CSize = 8192, Page = 1 };
            p.SetSignatureArea(50, 700, 250, 780);
            // No device: the PDF is read first, then the CMS step fails.
            var signer = new PdfSigner(null, certificate);

            PdfSigningResult notPdf = signer.Sign(System.Text.Encoding.ASCII.GetBytes("not a pdf"), p);
            Assert.False(notPdf.IsSuccessful);
            Assert.Equal(1, notPdf.ResultCode);

            PdfSigningResult noCms = signer.Sign(PdfSigningTests.Pdf(), p);
            Assert.False(noCms.IsSuccessful);
            Assert.Equal(3, noCms.ResultCode);
            Assert.Null(noCms.SignedPdf);
        }
    }
}
