namespace BelmeTo.X509.Rfc3281
{
    /// <summary>
    /// IetfAttrSyntax value alternatives; the values are their universal tag numbers.
    /// </summary>
    public enum IetfAttrSyntaxValueChoiceType
    {
        octets = 4,
        oids = 6,
        _string = 12
    }
}
