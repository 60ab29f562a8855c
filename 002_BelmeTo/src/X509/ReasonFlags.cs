namespace BelmeTo.X509
{
    /// Implicit tagged version of BitString.
    /// It is meaning less by itself
    public class ReasonFlags:AsnBitString
    {
    }
}
