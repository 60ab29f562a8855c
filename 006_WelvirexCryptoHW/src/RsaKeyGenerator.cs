/*
 * Generates an RSA key pair on the token and returns the public key as a SubjectPublicKeyInfo. The
 * templates request persistent keys with the caller's modulus size, then the modulus and public
 * exponent are read back from the token and DER-encoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelmeTo.X509;
using BelmeTo.Pkcs1;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using BelmeTo;
using ZalneRio;

namespace Welvirex.CryptoHW
{
    public class RsaKeyGenerator : IAsymmetricKeyGenerator
    {

        Device dev;
        public RsaKeyGenerator(Device device)
        {
            this.dev = device;
        }

        public SubjectPublicKeyInfo Generate(KeyGenerationParameters keyGenParams)
        {
            SubjectPublicKeyInfo subjectPublicKey = new SubjectPublicKeyInfo();
            subjectPublicKey.Algorithm.Algorithm.Value = "1.2.840.113549.1.1.1";

            RsaPublicKey publicKey = new RsaPublicKey();

            // A parameter object of another type leaves this null, and building the public
            // template below then throws a NullReferenceException outside the try.
            var rsaKeyGenParams = (keyGenParams as RsaKeyGenerationParameters);

            byte[] publicExpo = { 0x01, 0x00, 0x01 };
            Mechanism m = new Mechanism();
            m.mechanism = CKM.RSA_PKCS_KEY_PAIR_GEN;
            m.pParameter = IntPtr.Zero;
            m.ulParameterLen = (UInt32)0;

            List<Byte> label = new List<byte>(Encoding.UTF8.GetBytes(System.Guid.NewGuid().ToString()));
            // The first 20 characters of a GUID string are its first three groups plus one more
            // digit, e.g. "xxxxxxxx-xxxx-xxxx-x".
            byte[] CKA_LABEL_publickey = label.GetRange(0, 20).ToArray();
            // Both keys get this same GUID as CKA_ID, pairing them on the token; they also share
            // the label.
            byte[] CKA_ID_privatekey = System.Guid.NewGuid().ToByteArray();
            var publicTmp = new CkAttribute[] { new CkAttribute(CKA.TOKEN, true), 
                new CkAttribute(CKA.VERIFY, true), 
                new CkAttribute(CKA.ENCRYPT, true), 
                new CkAttribute(CKA.ID, CKA_ID_privatekey), 
                new CkAttribute(CKA.LABEL, CKA_LABEL_publickey), 
                new CkAttribute(CKA.MODULUS_BITS, (uint)rsaKeyGenParams.ModulusLength) , 
                new CkAttribute(CKA.PUBLIC_EXPONENT, publicExpo)};
            var privateTmp = new CkAttribute[] { new CkAttribute(CKA.TOKEN, true) , 
                new CkAttribute(CKA.SIGN, true), 
                new CkAttribute(CKA.DECRYPT, true)  , 
                new CkAttribute(CKA.PRIVATE, true) , 
                new CkAttribute(CKA.ID, CKA_ID_privatekey), 
                new CkAttribute(CKA.LABEL, CKA_LABEL_publickey)};
            // Any token or encoding failure returns null rather than throwing.
            try
            {
                KeyPairHandler kp = dev.capi.GenerateKeyPair(dev.hSession, m, publicTmp, privateTmp);

                List<byte> cardusModulusFields = new List<byte>(dev.capi.GetBinary(dev.hSession, kp.HPublicKey, CKA.MODULUS));
                // The token returns the modulus as unsigned big-endian bytes. A leading 0x00 is
                // always added, so the DER INTEGER reads as positive when the top bit is set.
                cardusModulusFields.Insert(0, 0x0);
                publicKey.Modulus.OctetString = cardusModulusFields.ToArray();

                publicKey.PublicExponent.OctetString = dev.capi.GetBinary(dev.hSession, kp.HPublicKey, CKA.PUBLIC_EXPONENT);

                subjectPublicKey.SubjectPublicKey.OctetString = publicKey.Encode();
                return subjectPublicKey;

            }
            catch (Exception e)
            {
                return null;
            }




        }
    }
}
