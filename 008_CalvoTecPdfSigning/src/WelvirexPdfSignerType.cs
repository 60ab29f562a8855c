namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// Before LTV Callback Handler
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="dataTobeZD">The data to be processed.</param>
    public delegate byte[] BeforeLTVZdHandler(object sender, byte[] dataTobeZD);
}
