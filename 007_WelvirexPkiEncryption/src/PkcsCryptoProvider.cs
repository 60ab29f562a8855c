/*
 * Obsolete ICryptoProvider that passes KeyInfo and the data to a TripleDesEncryptor on the shared
 * CommonDevice instance. A new encryptor is made for every call, and KeyInfo is read at call time.
 */
using System;

using Welvirex.CryptoHW.Encryption;
using Welvirex.CryptoHW;

namespace Welvirex.Pki.Encryption
{
    [Obsolete]
    public class PkcsCryptoProvider : ICryptoProvider
    {
        string keyInfo;
        #region ICryptoProvider Members

        public string KeyInfo
        {
            get
            {
                return keyInfo;
            }
            set
            {
                keyInfo = value;
            }
        }

        public byte[] Encrypt(byte[] plainData)
        {
            TripleDesEncryptor des = new TripleDesEncryptor(CommonDevice.Instance);

            return des.Encrypt(keyInfo, plainData);
        }

        public byte[] Decrypt(byte[] encryptedData)
        {
            TripleDesEncryptor des = new TripleDesEncryptor(CommonDevice.Instance);

            return des.Decrypt(keyInfo, encryptedData);
        }

        #endregion
    }
}
