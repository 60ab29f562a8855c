/*
 * Encrypts and decrypts with an AES secret key held on the device and found by its label, using
 * CBC with padding and the instance's 16-byte IV. Encrypt wraps the plaintext in an ASN.1 octet
 * string and zero-fills it through setLength before the device call. Decrypt reverses this by
 * unwrapping the octet string with AsnType.GetValue, so both sides must use the same wrapping.
 * GetLabelOfSymmetricKeys lists the labels of AES secret keys for choosing one.
 */
using System;
using System.Collections.Generic;
using BelmeTo;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;
using ZalneRio;

namespace Welvirex.CryptoHW.Encryption
{
    public class AesEncryptor : ISymmetricEncryption
    {
        Device device;
        byte[] initialVector;

        public AesEncryptor(Device device)
        {
            if (device == null)
            {
                throw new NullReferenceException("Device null olamaz.");
            }

            // Without a caller-supplied IV every instance uses this fixed one, and its ciphertext
            // needs this same IV to decrypt.
            this.initialVector = new byte[] { 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xC2, 0xCD, 0xF9, 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xC2, 0xCD, 0xF9 };
            this.device = device;
        }

        public AesEncryptor(Device device, byte[] iv)
        {
            if (device == null)
            {
                throw new NullReferenceException("Device null olamaz.");
            }
            // The IV must be exactly 16 bytes, one AES block; null or any other length is
            // rejected.
            if ((iv == null) || (iv.Length != 16))
            {
                throw new ArgumentException("IV değeri geçerli değil");
            }

            this.initialVector = iv;
            this.device = device;
        }

        #region Public Methods

        public byte[] Encrypt(string labelOfKey, byte[] dataToBeEncrypted)
        {
            AsnOctetString dataToAsnEncode = new AsnOctetString { Octet = dataToBeEncrypted };
            byte[] dataAsnEncoded = dataToAsnEncode.Encode();

            dataAsnEncoded = setLength(dataAsnEncoded);

            Mechanism aesCbcMechanism = new Mechanism(CKM.AES_CBC_PAD, this.initialVector);
            // The first secret key whose label matches is used, and Decrypt looks the key up the
            // same way.
            uint[] key = CapiHelper.GetObjectsByLabel(device.capi, device.hSession, CKO.SECRET_KEY, labelOfKey);
            device.capi.EncryptInit(device.hSession, aesCbcMechanism, key[0]);
            byte[] encryptedData = device.capi.Encrypt(device.hSession, dataAsnEncoded);

            return encryptedData;

        }

        public byte[] Decrypt(string labelOfKey, byte[] dataToBeDecrypted)
        {
            Mechanism aesCbcMechanism = new Mechanism(CKM.AES_CBC_PAD, this.initialVector);
            uint[] key = CapiHelper.GetObjectsByLabel(device.capi, device.hSession, CKO.SECRET_KEY, labelOfKey);
            device.capi.DecryptInit(device.hSession, aesCbcMechanism, key[0]);
            byte[] decryptedData = device.capi.Decrypt(device.hSession, dataToBeDecrypted);
            if (decryptedData == null)
            {
                return null;
            }
            decryptedData = AsnType.GetValue(decryptedData);

            return decryptedData;
        }

        public string[] GetLabelOfSymmetricKeys()
        {
            CkAttribute[] cksearch = new CkAttribute[2];
            cksearch[0] = new CkAttribute(CKA.CLASS, CKO.SECRET_KEY);
            cksearch[1] = new CkAttribute(CKA.KEY_TYPE, CKK.AES);

            device.capi.FindObjectsInit(device.hSession, cksearch);
            // At most ten handles are returned, so further AES keys are not listed.
            uint[] foundObjects = device.capi.FindObjects(device.hSession, 10u);
            // The PKCS#11 search must be closed before the session can run another object search.
            device.capi.FindObjectsFinal(device.hSession);

            List<string> labels = new List<string>();

            foreach (uint found in foundObjects)
            {
                labels.Add(CapiHelper.GetLabel(device.capi, device.hSession, found));
            }

            return labels.ToArray();
        }

        public byte[] setLength(byte[] input)
        {
            int containerLength = input.Length;
            // Always adds 1 to 8 zero bytes: 13 bytes gets 3 to reach 16, while 16 bytes gets a
            // full 8 to reach 24.
            int paddingLength = 8 - (containerLength % 8);

            List<byte> temp = new List<byte>(input);

            temp.AddRange(new byte[paddingLength]);

            return temp.ToArray();

        }
        #endregion  
    }
}
