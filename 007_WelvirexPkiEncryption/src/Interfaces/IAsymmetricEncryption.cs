namespace Welvirex.Pki.Encryption.Interfaces
{
    /// <summary>
    /// This interface adds no members to IEncryption; it only tags asymmetric implementations.
    /// </summary>
    public interface IAsymmetricEncryption : IEncryption
    {
    }
}
