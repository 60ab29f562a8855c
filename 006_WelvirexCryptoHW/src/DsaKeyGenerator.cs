/*
 * Generates a DSA key pair on the token and returns its public half as a SubjectPublicKeyInfo.
 * Domain parameters P, Q and G are computed in software first, passed to the token in the
 * public-key template, and later written into the algorithm parameters. The token creates both
 * keys as persistent objects sharing one CKA_ID and label, and only the public value is read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalneRio;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using BelmeTo.X509;
using BelmeTo;
using BelmeTo.X9;

namespace Welvirex.CryptoHW
{
    public class DsaKeyGenerator : IAsymmetricKeyGenerator
    {

        private Device device;
        public DsaKeyGenerator(Device device)
        {
            this.device = device;
        }

        public SubjectPublicKeyInfo Generate(KeyGenerationParameters keyGenParams)
        {
            // keyGenParams must be DsaKeyGenerationParameters; any other type leaves
            // keyGenParameters null and the switch throws a NullReferenceException.
            var keyGenParameters = (keyGenParams as DsaKeyGenerationParameters);
            var dsaKeyGen = new DsaParametersGenerator();
            // Only the 1024-bit P / 160-bit Q type passes; any other value throws before anything
            // reaches the token.
            switch (keyGenParameters.DsaKeyType)
            {
                case DsaKeyGenTypes.FipsPnq1024Q160N:
                    break;

                default:
                    throw new Exception("not supported :" + keyGenParameters.DsaKeyType.ToString());
            }
            dsaKeyGen.Init(1024, 80, new Random());
            DsaParameters p = dsaKeyGen.GenerateParameters();

            Mechanism m = new Mechanism(CKM.DSA_KEY_PAIR_GEN);

            // Only the first 20 bytes are kept: "Dsa_p1024_q160_" fills 15 of them, so the label
            // ends with the first 5 characters of the GUID.
            List<Byte> label = new List<byte>(Encoding.UTF8.GetBytes("Dsa_p" + 1024 + "_q" + 160 + "_" + Guid.NewGuid().ToString()));
            byte[] CKA_LABEL_publickey = label.GetRange(0, 20).ToArray();
            // The same 16-byte GUID is the CKA_ID of both keys, which links the private key to its
            // public key on the token.
            byte[] CKA_ID_privatekey = System.Guid.NewGuid().ToByteArray();

            // PKCS#11 big integers are unsigned big-endian, so these arrays carry no sign byte,
            // unlike the DER values built below.
            byte[] pArray = p.P.ToByteArrayUnsigned();
            byte[] qArray = p.Q.ToByteArrayUnsigned();
            byte[] gArray = p.G.ToByteArrayUnsigned();

            var publicTmp = new CkAttribute[] { new CkAttribute(CKA.PRIME, pArray), 
                new CkAttribute(CKA.SUBPRIME, qArray), 
                new CkAttribute(CKA.BASE, gArray), 
                new CkAttribute(CKA.TOKEN, true), 
                new CkAttribute(CKA.ID, CKA_ID_privatekey), 
                new CkAttribute(CKA.LABEL, CKA_LABEL_publickey) };

            var privateTmp = new CkAttribute[] { 
                new CkAttribute(CKA.SENSITIVE, true) , 
                new CkAttribute(CKA.TOKEN, true)  , 
                new CkAttribute(CKA.PRIVATE, true) , 
                new CkAttribute(CKA.ID, CKA_ID_privatekey), 
                new CkAttribute(CKA.LABEL, CKA_LABEL_publickey) };

            // Errors from the token or the encoding return null; errors from parameter generation
            // above are thrown.
            try
            {
                var kp = device.capi.GenerateKeyPair(device.hSession, m, publicTmp, privateTmp);
                SubjectPublicKeyInfo subjectPublicKey = new SubjectPublicKeyInfo();
                subjectPublicKey.Algorithm.Algorithm.Value = "1.2.840.10040.4.1";
                DsaPublicKey publicKey = new DsaPublicKey();
                // CKA.VALUE of a DSA public key object is the public value y, wrapped here as the
                // subjectPublicKey content; the unsigned value gets a sign byte where needed, as the
                // DER INTEGERs below do.
                publicKey.OctetString = new Org.BouncyCastle.Math.BigInteger(1, device.capi.GetBinary(device.hSession, kp.HPublicKey, CKA.VALUE)).ToByteArray();
                subjectPublicKey.SubjectPublicKey.OctetString = publicKey.Encode();


                // P, Q and G go into the algorithm parameters so a verifier can rebuild the domain
                // from the certificate alone, as positive DER INTEGERs (ToByteArray keeps the sign byte).
                DssParms dssParms = new DssParms();
                dssParms.P.OctetString = p.P.ToByteArray();
                dssParms.Q.OctetString = p.Q.ToByteArray();
                dssParms.G.OctetString = p.G.ToByteArray();
                subjectPublicKey.Algorithm.Parameters.Decode(dssParms.Encode());
                return subjectPublicKey;

            }
            catch (Exception e)
            {
                return null;
            }




        }
    }
}
