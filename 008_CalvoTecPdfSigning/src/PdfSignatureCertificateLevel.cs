namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// Se la firma sarà fatta su un PDF certificato.
    /// Per maggiori info: https://www.adobe.com/devnet-docs/acrobatetk/tools/DigSigDC/Acrobat_DigitalSignatures_in_PDF.pdf
    /// </summary>
    public enum PdfSignatureCertificateLevel
    {
        /// <summary>
        /// The not certified
        /// </summary>
        NOT_CERTIFIED = 0,

        /// <summary> No changes allowed to PDF </summary> 
        CERTIFIED_NO_CHANGES_ALLOWED = 1,

        /// <summary>
        /// The form filling
        /// </summary>
        CERTIFIED_FORM_FILLING = 2,

        /// <summary>
        /// The form filling and annotations
        /// </summary>
        CERTIFIED_FORM_FILLING_AND_ANNOTATIONS = 3
    }

}
