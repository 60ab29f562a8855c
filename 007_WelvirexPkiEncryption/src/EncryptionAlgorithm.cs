/*
 * Lists the algorithms the factories and key-string helpers switch on; no switch has a case for
 * TANIMSIZ.
 */
namespace Welvirex.Pki.Encryption
{
    public enum EncryptionAlgorithm
    {
        TANIMSIZ,
        DES,
        RC2,
        Rijndael,
        TripleDES,
        RSA
    }
}
