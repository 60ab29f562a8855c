/*
 * Generates an RSA key pair on the token and returns its public key in a SubjectPublicKeyInfo
 * whose algorithm OID is set at the start. The modulus length comes from
 * RsaKeyGenerationParameters and the public exponent is fixed. Both keys share a random ID and a
 * 20-byte label. After generation, the modulus and exponent are read back from the token and
 * encoded as an RsaPublicKey. The Device's current session is used, so login must come first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneRio;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using SeltaTo.Exceptions;
using BelmeTo.Pkcs1;
using BelmeTo.X509;

namespace Welvirex.CryptoHW
{
    /// <summary>
    /// RSA - SHA256 - PSS paddıng - PKCS#1 V2.0 ile şifreleme anahtarları oluşturan sınıf
    /// </summary>
    public class PssKeyGenerator : IAsymmetricKeyGenerator 
    {
        Device dev;
        public PssKeyGenerator(Device device) 
        {
            dev = device;
        }
        /// <summary>
        /// Anahtarları üretir
        /// </summary>
        /// <param name="keyGenParams">Üretilecek anahtarların uzunluğunu belirtir. RsaKeyGenerationParameters.ModulusLength özelliği kullanılmalıdır</param>
        /// <returns>Ortak anahtarı döner</returns>
        public SubjectPublicKeyInfo Generate(KeyGenerationParameters keyGenParams) 
        {
            SubjectPublicKeyInfo spki = new SubjectPublicKeyInfo();
            spki.Algorithm.Algorithm.Value = "1.2.840.113549.1.1.10";
            RsaPublicKey rpk = new RsaPublicKey();
            RsaKeyGenerationParameters rgp = keyGenParams as RsaKeyGenerationParameters;
            Mechanism mechanism;
            
                // Plain RSA key pair generation, with no mechanism parameter attached.
                mechanism = new Mechanism();
                mechanism.mechanism = CKM.RSA_PKCS_KEY_PAIR_GEN;
                mechanism.pParameter = System.IntPtr.Zero;
                mechanism.ulParameterLen = 0;
                
        
            string guid = Guid.NewGuid().ToString();
            List<byte> bl = new List<byte>(Encoding.UTF8.GetBytes(guid));
            // The GUID text is 36 characters long, so the label is its first 20 bytes.
            byte[] labelId = bl.GetRange(0, 20).ToArray();
            byte[] keyId = Guid.NewGuid().ToByteArray();

            // The exponent bytes 01 00 01 give 65537. ModulusLength is cast to uint, so 2048 asks
            // for a 2048-bit modulus.
            CkAttribute[] publicKeyTemplate = new CkAttribute[] {                
                new CkAttribute(CKA.TOKEN, true),
                new CkAttribute(CKA.VERIFY, true) ,
                new CkAttribute(CKA.ENCRYPT, true),
                new CkAttribute(CKA.ID, keyId),
                new CkAttribute(CKA.LABEL, labelId),
                new CkAttribute(CKA.MODULUS_BITS, (uint)rgp.ModulusLength),
                new CkAttribute(CKA.PUBLIC_EXPONENT , new byte[]{0x01, 0x00, 0x01})
                };
            
            CkAttribute[] privateKeyTemplate = new CkAttribute[] {                
                new CkAttribute(CKA.TOKEN, true),
                new CkAttribute(CKA.SIGN, true) ,
                new CkAttribute(CKA.DECRYPT, true),
                new CkAttribute(CKA.PRIVATE, true),
                new CkAttribute(CKA.ID, keyId),
                new CkAttribute(CKA.LABEL, labelId)
                };
            KeyPairHandler keyPair;
            try
            {
                keyPair = dev.capi.GenerateKeyPair(dev.hSession, mechanism, publicKeyTemplate, privateKeyTemplate);
                List<byte> need = new List<byte>(CapiHelper.GetBinary(dev.capi, dev.hSession, keyPair.HPublicKey, CKA.MODULUS));
                // A leading zero byte keeps the modulus positive as an ASN.1 INTEGER, so a
                // 256-byte modulus becomes 257 bytes.
                need.Insert(0, 0);
                rpk.Modulus.OctetString = need.ToArray();
                rpk.PublicExponent.OctetString = CapiHelper.GetBinary(dev.capi, dev.hSession, keyPair.HPublicKey, CKA.PUBLIC_EXPONENT);
                spki.SubjectPublicKey.OctetString = rpk.Encode();
                return spki;
            }
            catch(Exception e)
            {
                // Every error, whether from generation or read-back, ends as null, so callers have
                // to check the result.
                return null;
            }
        }
    }
}
