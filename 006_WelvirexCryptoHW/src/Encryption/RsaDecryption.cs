/*
 * Decrypts PKCS#1 v1.5 RSA ciphertext with the device private key whose modulus and public
 * exponent match the given public key values.
 */
using System;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;
using BelmeTo;
using BelmeTo.Pkcs1;
using BelmeTo.X509;

namespace Welvirex.CryptoHW.Encryption
{
    public class RsaDecryption
    {
        Device device;

        public RsaDecryption(Device device)
        {
            this.device = device;
        }

        public byte[] Decrypt(byte[] EncryptedData, RsaPublicKey rsaValuesOfPrivateKey)
        {
            uint privateKeyIndex = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, rsaValuesOfPrivateKey.Modulus.OctetString, rsaValuesOfPrivateKey.PublicExponent.OctetString);
            // A zero handle is how the lookup signals that no matching key exists.
            if (privateKeyIndex == 0)
            {
                throw new Exception("Kapali anahtar bulunamadi.");
            }

            // With RSA_PKCS the device removes the PKCS#1 v1.5 padding, so the result is the bare
            // message.
            Mechanism rsaMec = new Mechanism(CKM.RSA_PKCS);
            device.capi.DecryptInit(device.hSession, rsaMec, privateKeyIndex);
            // The first call's length is only an upper bound; keep the bytes the second call wrote.
            uint size = 0;
            byte[] decrypted = device.capi.Decrypt(device.hSession, EncryptedData, ref size);
            Array.Resize(ref decrypted, (int)size);
            return decrypted;
        }
    }
}
