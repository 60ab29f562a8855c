/*
 * Encrypts and decrypts with TripleDES in CBC mode on a device, using a secret key found by label
 * and a fixed IV held by the instance. Encrypt wraps the data in an ASN.1 OCTET STRING and pads it
 * with zeros to a multiple of 8 bytes. Decrypt hands the decrypted encoding, with any trailing
 * zeros, to AsnType.GetValue for the result.
 */
using System.Collections.Generic;
using BelmeTo;
using SeltaTo;
using Welvirex.CryptoHW;
using SeltaTo.DataTypes;
using Welvirex.Pki.Encryption.Interfaces;
using SeltaTo.Flags;

namespace Welvirex.Pki.Encryption.Pkcs
{
    public class PkcsTripleDESEncryption : PkcsEncryptionBase, ISymmetricEncryption
    {
        byte[] initialVector;
        string labelOfKey;

        public PkcsTripleDESEncryption(Device device, string labelOfKey)
            : base(device)
        {
            this.labelOfKey = labelOfKey;
            initialVector = new byte[8] { 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xC2, 0xCD, 0xF9 };
        }

        public override byte[] Encrypt(byte[] dataToBeEncrypted)
        {
            AsnOctetString BothEncryptionKeys = new AsnOctetString();
            BothEncryptionKeys.Octet = dataToBeEncrypted;

            // The encoding adds a tag and a length. So 10 bytes of data encode to 12, which
            // setLength pads to 16, while 14 bytes encode to 16 and gain a whole extra block,
            // giving 24.
            byte[] input = BothEncryptionKeys.Encode();
            // cartda des algoritması 8'in katı olmayan girdilerle çalışmıyor
            input = setLength(input);

            Mechanism mechanism = new Mechanism(CKM.DES3_CBC, initialVector);

            // The key is looked up on every call, and the first handle with the label is used;
            // EncryptInit must precede Encrypt in the session.
            uint[] hKeyArray = CapiHelper.GetObjectsByLabel(device.Capi, device.HSession, CKO.SECRET_KEY, labelOfKey);
            device.Capi.EncryptInit(device.HSession, mechanism, hKeyArray[0]);

            return device.Capi.Encrypt(device.HSession, input);
        }

        private byte[] setLength(byte[] input)
        {
            int length = input.Length;
            int diff = 8 - (length % 8);

            List<byte> bytes = new List<byte>(input);
            bytes.AddRange(new byte[diff]);

            return bytes.ToArray();
        }

        public override byte[] Decrypt(byte[] dataToBeDecrypted)
        {
            Mechanism mechanism = new Mechanism(CKM.DES3_CBC, initialVector);

            uint[] hKeyArray = CapiHelper.GetObjectsByLabel(device.Capi, device.HSession, CKO.SECRET_KEY, labelOfKey);
            device.Capi.DecryptInit(device.HSession, mechanism, hKeyArray[0]);

            // DecryptInit must precede Decrypt in the session.
            byte[] plain = device.Capi.Decrypt(device.HSession, dataToBeDecrypted);

            return AsnType.GetValue(plain);
        }
    }
}
