/*
 * Builds RSA-PSS signatures by encoding the message on the host with a random salt and an MGF1
 * mask, then having the device apply the raw RSA private-key operation to the encoded block.
 * Algorithm reports the same choices as PSS parameters, so its digest identifier, salt length and
 * trailer must stay in step with Sign. A missing private key makes Sign return null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

using Welvirex.CryptoHW;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo.Pkcs1;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;
using Welvirex.Math;

namespace Welvirex.CryptoHW.Signing
{
    public class RsaPssSigner : DeviceSigner
    {
        public RsaPssSigner(
            Device device)
            : base(device)
        {
        }

        public RsaPssSigner(
            Device device,
            CertificateInfo signingCertificate)
            : base(device, signingCertificate)
        {

        }

        public override SignatureAlgorithmIdentifier Algorithm
        {
            get
            {
                SignatureAlgorithmIdentifier algorithm = new SignatureAlgorithmIdentifier();
                algorithm.Algorithm.Value = "1.2.840.113549.1.1.10";

                RsaSsaPssParams ssaPssParams = new RsaSsaPssParams();
                ssaPssParams.HashAlgorithm.Algorithm.Value = Digest.Algorithm.Algorithm.Value;
                // MGF1 uses the same digest, and the salt length equals the digest length,
                // matching the salt that Sign generates.
                ssaPssParams.MaskGenAlgorithm.Parameters.Decode(Digest.Algorithm.Encode());
                ssaPssParams.MaskGenAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.8";
                ssaPssParams.SaltLength.Value = Digest.DigestLength;

                ssaPssParams.TrailerField.Value = TrailerField.TrailerFieldBC;

                algorithm.Parameters.Decode(ssaPssParams.Encode());

                return algorithm;
            }
        }

		public override byte[] Sign(byte[] dataToBeSigned)
		{
            Certificate certificate = SigningCertificate.ToAsnCertificate();

            RsaPublicKey rsaValues = new RsaPublicKey();
            rsaValues.Decode(certificate.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);

			//Kapali anahtari olusturalim
            uint privateKeyIndex;
            privateKeyIndex = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, rsaValues.Modulus.OctetString, rsaValues.PublicExponent.OctetString);

			if (privateKeyIndex == 0)
			{
				return null;
			}

            // Treated as bits: a 2048-bit modulus gives 2047, so db below is (2047 + 7) / 8 = 256
            // bytes.
            int emBits = Math.Compare.GetLengthOfInteger(rsaValues.Modulus.OctetString) - 1;
            // The salt length (emLen) and the hash length (hashOfamLen) both equal the digest
            // length, for example 32 each with SHA-256.
            int emLen = Digest.DigestLength;
            int hashOfamLen = Digest.DigestLength;

            if (emBits < 8 * hashOfamLen + 8 * emLen + 9)
            {
                throw new Exception("encoding error");
            }

            byte[] salt = new byte[emLen];
            // mDash is 8 zero bytes, then the message hash, then the salt: 72 bytes for SHA-256.
            byte[] mDash = new byte[8 + emLen + hashOfamLen];

            byte[] hash = computeHashToBeEcrypted(dataToBeSigned);

            hash.CopyTo(mDash, mDash.Length - hashOfamLen - emLen);

            if (emLen != 0)
            {
                using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
                {
                    rand.GetBytes(salt);
                }
                salt.CopyTo(mDash, mDash.Length - emLen);
            }

            byte[] db = new byte[(emBits + 7) / 8];
            hash = Digest.Digest(mDash);
            // With 256 bytes and SHA-256, 0x01 goes at index 190 and the salt fills 191 to 222,
            // with zeros before them.
            db[db.Length - emLen - 1 - hashOfamLen - 1] = 0x01;
            salt.CopyTo(db, db.Length - emLen - hashOfamLen - 1);

            // The mask covers indexes 0 to 222, everything before the hash and the trailer.
            byte[] dbMask = Mgf1.Compute(Digest, hash, db.Length - hashOfamLen - 1);

            for (int i = 0; i != dbMask.Length; i++)
            {
                db[i] ^= dbMask[i];
            }

            // Clears the top 8*256 - 2047 = 1 bit, so the block stays below the modulus.
            db[0] = (byte)(db[0] & (byte)(0xFF >> ((db.Length * 8) - emBits)));

            hash.CopyTo(db, db.Length - hashOfamLen - 1);
            // The hash H fills indexes 223 to 254, and the last byte is the PSS trailer 0xBC.
            db[db.Length - 1] = 0xBC;

            byte[] encryptedRaw;
            // Decrypting with RSA_X_509 performs the raw private-key exponentiation, which signs
            // the already encoded block.
            Mechanism rawRsaMec = new Mechanism(CKM.RSA_X_509);
            device.capi.DecryptInit(device.hSession, rawRsaMec, privateKeyIndex);
            encryptedRaw = device.capi.Decrypt(device.hSession, db);

            return encryptedRaw;
		}
    }
}
