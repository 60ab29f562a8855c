namespace BelmeTo.X9
{
    /// <summary>
    /// ECParameters alternatives; the values are their universal tag numbers.
    /// </summary>
    public enum ECParametersType
    {
        ImplicitCurve = 5,
        NamedCurve = 6,
        SpecifiedCurve = 16
    }
}
