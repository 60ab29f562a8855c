/*
 * Obsolete contract that pairs a string KeyInfo with encrypt and decrypt calls, used by
 * Encryption.
 */
using System;

namespace Welvirex.Pki.Encryption
{
    [Obsolete]
    public interface ICryptoProvider
    {
        String KeyInfo
        { get; set; }

        Byte[] Encrypt(Byte[] plainData);

        Byte[] Decrypt(Byte[] encryptedData);
    }
}
