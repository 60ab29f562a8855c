namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// Modalità grafiche visibili delle firme in PDF
    /// </summary>
    public enum PdfSignatureRenderMode
    {
        /// <summary>
        /// The description
        /// </summary>
        Description = 0,

        /// <summary>
        /// Nome e Descrizione (es firma Namirial)
        /// </summary>
        NameAndDescription = 1,

        /// <summary>
        /// Immagine e Descrizione (es firma Adobe)
        /// </summary>
        GraphicAndDescription = 2
    }

}
