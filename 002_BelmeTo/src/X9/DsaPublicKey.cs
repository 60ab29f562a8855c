namespace BelmeTo.X9
{
    /// <summary>
    /// DSA public key, "pubkey INTEGER".
    /// </summary>
    public class DsaPublicKey : AsnBigInteger
    {
    }
}
