/*
 * Turns an EncryptionParams object into an IEncryption, choosing first by EncryptionMode and then
 * by algorithm. Store mode builds software implementations on .NET providers. Device mode builds
 * PKCS implementations that run on the device carried in the parameters. Unsupported combinations
 * throw instead of returning null. CreateAlgorithm separately returns a bare symmetric provider,
 * which SymmetricEncryptionString uses to generate keys.
 */
using System;
using Welvirex.Pki.Encryption.DotNet;
using System.Security.Cryptography;
using ZalneRio;
using System.Security.Cryptography.X509Certificates;
using WelvirexCryptoHW = Welvirex.CryptoHW.Encryption;
using Welvirex.Pki.Encryption.Pkcs;
using Welvirex.Pki.Encryption.Interfaces;
namespace Welvirex.Pki.Encryption
{
    public class EncryptionFactory
    {
        public static IEncryption CreateEncryptor(EncryptionParams encryptionParams)
        {
            if (encryptionParams == null)
                throw new ArgumentNullException("encryptionParams");
            // EncryptionMode has no zero member. Parameters whose mode was never set hold 0, so
            // they reach the default branch and throw.
            switch (encryptionParams.EncryptionMode)
            {

                case EncryptionMode.Store:
                    return createDotNetEncryptors(encryptionParams);
                case EncryptionMode.Device:
                    return createPkcsEncryptors(encryptionParams);
                default:
                    throw new Exception("Unknown EncryptionParams EncryptionMode: " + encryptionParams.EncryptionMode.ToString());
            }
        }

        private static IEncryption createPkcsEncryptors(EncryptionParams encryptionParams)
        {
            // Device mode supports only RSA and TripleDES. RSA is keyed by the certificate in
            // EncryptionCertificateData, and TripleDES by a secret key found under LabelOfKey.
            // DES, RC2 and Rijndael throw.
            switch (encryptionParams.EncryptionAlgorithm)
            {
                case EncryptionAlgorithm.RSA:
                    return new PkcsRsaEncryption(encryptionParams.Device, new CertificateInfo(encryptionParams.EncryptionCertificateData));
                case EncryptionAlgorithm.TripleDES:
                    return new PkcsTripleDESEncryption(encryptionParams.Device, encryptionParams.LabelOfKey);
                default:
                    throw new Exception("EncryptionAlgorithm Not Supported : " + encryptionParams.EncryptionAlgorithm.ToString());
            }
        }

        private static IEncryption createDotNetEncryptors(EncryptionParams encryptionParams)
        {
            // The symmetric classes read their key and IV from SymmetricEncryptionString inside
            // their constructors; RSA needs the certificate bytes instead.
            switch (encryptionParams.EncryptionAlgorithm)
            {
                case EncryptionAlgorithm.DES:
                    return new DotNetDESEncryption(encryptionParams);
                case EncryptionAlgorithm.RC2:
                    return new DotNetRC2Encryption(encryptionParams);
                case EncryptionAlgorithm.Rijndael:
                    return new DotNetRijndaelEncryption(encryptionParams);
                case EncryptionAlgorithm.TripleDES:
                    return new DotNetTripleDESEncryption(encryptionParams);
                case EncryptionAlgorithm.RSA:
                    // PFX bytes with the matching PfxPassword give a certificate with a private
                    // key, which Decrypt requires. Plain certificate bytes allow only Encrypt.
                    return new DotNetRsaEncryption(new X509Certificate2(encryptionParams.EncryptionCertificateData, encryptionParams.PfxPassword));
                default:
                    throw new Exception("EncryptionAlgorithm Not Supported : " + encryptionParams.EncryptionAlgorithm.ToString());
            }
        }

        /// <summary>
        /// Returns a default provider for the four symmetric members and throws for RSA. It returns
        /// null for TANIMSIZ because no case matches it.
        /// </summary>
        public static SymmetricAlgorithm CreateAlgorithm(EncryptionAlgorithm algorithm)
        {
            SymmetricAlgorithm alg = null;
            switch (algorithm)
            {
                case EncryptionAlgorithm.DES:
                    alg = new DESCryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.RC2:
                    alg = new RC2CryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.Rijndael:
                    alg = new RijndaelManaged();
                    break;
                case EncryptionAlgorithm.TripleDES:
                    alg = new TripleDESCryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.RSA:
                    throw new Exception("Not Supported Algorithm Type: " + EncryptionAlgorithm.RSA);
            }
            return alg;
        }
    }
}
