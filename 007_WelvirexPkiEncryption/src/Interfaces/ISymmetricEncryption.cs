namespace Welvirex.Pki.Encryption.Interfaces
{
    /// <summary>
    /// This interface adds no members to IEncryption; it only tags symmetric implementations.
    /// </summary>
    public interface ISymmetricEncryption : IEncryption
    {
    }
}
