/*
 * Encrypts with the public key of an X509 certificate and decrypts with its private key. Both
 * directions use PKCS#1 v1.5 padding, so each side reads the other's output. Every call gets a
 * fresh key object from the held certificate.
 */
using System;
using Welvirex.Pki.Encryption.Interfaces;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;




namespace Welvirex.Pki.Encryption.DotNet
{
    public class DotNetRsaEncryption : IAsymmetricEncryption
    {
        X509Certificate2 certificate;

        public DotNetRsaEncryption(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        #region public encryption methods

        public byte[] Encrypt(byte[] dataToBeEncrypted)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

            // Exporting with false copies only the public parameters, so Encrypt works for
            // certificates without a private key.
            RSA.FromXmlString(certificate.PublicKey.Key.ToXmlString(false));

            return RSA.Encrypt(dataToBeEncrypted, false);
        }

        public byte[] Decrypt(byte[] dataToBeDecrypted)
        {
            // A certificate loaded from plain certificate bytes, with no PFX, has no private key
            // and ends here.
            if (!certificate.HasPrivateKey)
            {
                throw new Exception("Sertifikaya ait kapalı anahtar bulunamadı");
            }

            // The key class depends on the platform (RSAOpenSsl on Linux).
            System.Security.Cryptography.RSA RSA = certificate.GetRSAPrivateKey();

            return RSA.Decrypt(dataToBeDecrypted, RSAEncryptionPadding.Pkcs1);
        }

        #endregion
    }
}
