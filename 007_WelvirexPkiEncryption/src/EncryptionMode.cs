/*
 * Store picks .NET implementations in EncryptionFactory and Device picks PKCS ones; zero is
 * undefined.
 */
namespace Welvirex.Pki.Encryption
{
    public enum EncryptionMode
    {
        Store = 1, Device = 2
    }
}
