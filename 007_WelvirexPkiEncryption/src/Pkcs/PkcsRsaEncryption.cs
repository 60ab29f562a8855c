/*
 * Performs RSA with PKCS#1 v1.5 padding on a cryptographic device. It finds the device's key
 * objects by the modulus and public exponent read from a certificate. The constructor decodes
 * those two values once, and each call then looks up a key handle in the device session. Encrypt
 * falls back to software RSA on the certificate when the device has no matching public key.
 * Decrypt requires the device's private key and has no fallback.
 */
using System;
using Welvirex.Pki.Encryption.DotNet;
using BelmeTo.Pkcs1;
using SeltaTo;
using Welvirex.CryptoHW;
using ZalneRio;
using Welvirex.Pki.Encryption.Interfaces;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using System.Security.Cryptography.X509Certificates;

namespace Welvirex.Pki.Encryption.Pkcs
{
    public class PkcsRsaEncryption : PkcsEncryptionBase, IAsymmetricEncryption
    {
        RsaPublicKey publicKey;
        CertificateInfo certificate;

        public PkcsRsaEncryption(Device device, CertificateInfo certificate)
            : base(device)
        {
            this.certificate = certificate;
            publicKey = new RsaPublicKey();
            // The subject public key bit string holds the DER-encoded RSA public key, from which
            // Modulus and PublicExponent are decoded.
            publicKey.Decode(certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
        }

        public override byte[] Encrypt(byte[] dataToBeEncrypted)
        {
            uint hKey = CapiHelper.GetRsaPublicKey(device.Capi, device.HSession, publicKey.Modulus.OctetString, publicKey.PublicExponent.OctetString);
            if (hKey == 0)
            {
                // cipto makinede sertifikaya ait public key bulunmadigi icin
                // PkcsRsaEncryption yerine software teknolojisi kullanildi.
                return new DotNetRsaEncryption(new X509Certificate2(certificate.RawData)).Encrypt(dataToBeEncrypted);
            }

            // EncryptInit must come before Encrypt in the same session; it binds the mechanism and
            // key for the next operation.
            Mechanism mechanism = new Mechanism(CKM.RSA_PKCS);

            device.Capi.EncryptInit(device.HSession, mechanism, hKey);
            return device.Capi.Encrypt(device.HSession, dataToBeEncrypted);
        }

        public override byte[] Decrypt(byte[] dataToBeDecrypted)
        {
            uint hKey = 0;

            // The private key is found by the same modulus and exponent, so it must belong to the
            // certificate's key pair.
            hKey = CapiHelper.GetRsaPrivateKey(device.Capi, device.HSession, publicKey.Modulus.OctetString, publicKey.PublicExponent.OctetString);

            if (hKey == 0)
            {
                throw new Exception("Kapali anahtar bulunamadi.");
            }

            Mechanism mechanism = new Mechanism(CKM.RSA_PKCS);
            device.Capi.DecryptInit(device.HSession, mechanism, hKey);
            uint cryptoLength = 0;
            byte[] cryptoData = device.Capi.Decrypt(device.HSession, dataToBeDecrypted, ref cryptoLength);

            // Only the first cryptoLength bytes are kept; a 256-byte buffer with cryptoLength 32
            // yields a 32-byte result.
            byte[] resultData = new byte[(int)cryptoLength];
            Array.Copy(cryptoData, 0, resultData, 0, (int)cryptoLength);
            return resultData;
        }
    }
}
