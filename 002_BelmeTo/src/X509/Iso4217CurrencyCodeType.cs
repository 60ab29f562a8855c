namespace BelmeTo.X509
{
    /// <summary>
    /// Iso4217CurrencyCode alternatives: the alphabetic (PrintableString) or the numeric (INTEGER) code.
    /// </summary>
    public enum Iso4217CurrencyCodeType
    {
        alphabetic = 0,
        numeric = 1
    }
}
