namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// After Sign Handler: consente di elaborare il file dopo la firma
    /// Tipicamente qua si potrebbe inserire un timestamp
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="signedData">The signed data.</param>
    /// <param name="detachedSignature">The detached signature.</param>
    public delegate byte[] AfterSignHandler(object sender, byte[] signedData, byte[] detachedSignature);
}
