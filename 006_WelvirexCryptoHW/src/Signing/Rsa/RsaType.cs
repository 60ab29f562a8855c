/*
 * Distinguishes PKCS#1 v1.5 and PSS RSA signature padding within this assembly.
 */
namespace Welvirex.CryptoHW.Signing.Rsa
{
    internal enum RsaType { Pkcs1, Pss };
}
