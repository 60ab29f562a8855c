namespace ZalneRio
{
    /// <summary>
    /// Each level is its own bit, so a value may combine several formats with bitwise OR and test
    /// them with HasFlag.
    /// </summary>
    public enum SignatureType
    {
        None = 0,
        BES = 1 << 0,
        EST = 1 << 1,
        ESC = 1 << 2,
        ESX_L = 1 << 3,
        ESX_T1 = 1 << 4,
        ESX_T2 = 1 << 5,
        ESX_L_T1 = 1 << 6,
        ESX_L_T2 = 1 << 7,
        ESA = 1 << 8,
        // A signature inside a PDF; the CalvoTec validators do not descend into its serial
        // signatures. Nothing in the tree sets it.
        SignedPDF = 1 << 9,
    }  
}
