/*
 * Packs a symmetric key and IV into one Base64 string and unpacks it again. GenerateKeyAndIV makes
 * a random key and IV with a default provider from EncryptionFactory.CreateAlgorithm. It packs
 * them as key bytes followed by IV bytes. DeconstructEncryptionString splits the string by fixed
 * per-algorithm lengths, and DotNetSymmetricEncryptionBase sets its key and IV from the result.
 * KeySize and IVSize report the default sizes of fresh providers in bytes.
 */
using System;
using System.Security.Cryptography;

namespace Welvirex.Pki.Encryption
{
    public class SymmetricEncryptionString
    {
        private static byte[][] generateKeyAndIV(EncryptionAlgorithm alg)
        {
            // CreateAlgorithm returns null for TANIMSIZ and throws for RSA, so only the four
            // symmetric members get past this line.
            SymmetricAlgorithm algorithm = EncryptionFactory.CreateAlgorithm(alg);
            algorithm.GenerateKey();
            algorithm.GenerateIV();

            return new byte[2][] { algorithm.Key, algorithm.IV };
        }

        public static string GenerateKeyAndIV(EncryptionAlgorithm alg)
        {
            byte[][] dataArray = generateKeyAndIV(alg);

            return ConstructEncryptionString(alg, dataArray[0], dataArray[1]);
        }

        /// <summary>
        /// Returns a fresh provider's default key size in bytes; TANIMSIZ matches no case and gives
        /// 0.
        /// </summary>
        internal static Int32 KeySize(EncryptionAlgorithm algorithm)
        {
            Int32 keySize = 0;

            switch (algorithm)
            {
                case EncryptionAlgorithm.DES:
                    keySize = new DESCryptoServiceProvider().KeySize / 8;
                    break;
                case EncryptionAlgorithm.RC2:
                    keySize = new RC2CryptoServiceProvider().KeySize / 8;
                    break;
                case EncryptionAlgorithm.Rijndael:
                    keySize = new RijndaelManaged().KeySize / 8;
                    break;
                case EncryptionAlgorithm.TripleDES:
                    keySize = new TripleDESCryptoServiceProvider().KeySize / 8;
                    break;
                case EncryptionAlgorithm.RSA:
                    keySize = new RSACryptoServiceProvider().KeySize / 8;
                    break;
            }

            return keySize;
        }

        /// <summary>
        /// Returns the length of a fresh provider's IV; RSA throws and TANIMSIZ gives 0.
        /// </summary>
        internal static Int32 IVSize(EncryptionAlgorithm algorithm)
        {
            Int32 IVSize = 0;

            switch (algorithm)
            {
                case EncryptionAlgorithm.DES:
                    IVSize = new DESCryptoServiceProvider().IV.Length;
                    break;
                case EncryptionAlgorithm.RC2:
                    IVSize = new RC2CryptoServiceProvider().IV.Length;
                    break;
                case EncryptionAlgorithm.Rijndael:
                    IVSize = new RijndaelManaged().IV.Length;
                    break;
                case EncryptionAlgorithm.TripleDES:
                    IVSize = new TripleDESCryptoServiceProvider().IV.Length;
                    break;
                case EncryptionAlgorithm.RSA:
                    throw new Exception("Not Supported IV Size for Algorithm Type: " + EncryptionAlgorithm.RSA);
            }

            return IVSize;
        }

        /// <summary>
        /// The string holds no length marker or algorithm tag, so the reader must know the
        /// algorithm to split it. A 24-byte TripleDES key plus an 8-byte IV make 32 bytes, which
        /// become 44 Base64 characters.
        /// </summary>
        public static string ConstructEncryptionString(EncryptionAlgorithm algorithm, byte[] keyBytes, byte[] ivBytes)
        {
            byte[] concatenatedBytes = new byte[keyBytes.Length + ivBytes.Length];
            Array.Copy(keyBytes, 0, concatenatedBytes, 0, keyBytes.Length);
            Array.Copy(ivBytes, 0, concatenatedBytes, keyBytes.Length, ivBytes.Length);

            return Convert.ToBase64String(concatenatedBytes);
        }

        public static byte[][] DeconstructEncryptionString(EncryptionAlgorithm algorithm, string encryptionString)
        {
            // Input that is not valid Base64 makes FromBase64String throw a FormatException.
            byte[] concatenatedBytes = Convert.FromBase64String(encryptionString);
            byte[] keyBytes = null;
            byte[] ivBytes = null;

            // Lengths are fixed and not read from the string, so extra bytes after the key and IV
            // are ignored, and too few bytes make Array.Copy throw. The lengths match the default
            // sizes GenerateKeyAndIV produces: DES 8+8, RC2 16+8, Rijndael 32+16, TripleDES 24+8.
            switch (algorithm)
            {
                case EncryptionAlgorithm.DES:
                    keyBytes = new byte[8];
                    Array.Copy(concatenatedBytes, 0, keyBytes, 0, keyBytes.Length);
                    ivBytes = new byte[8];
                    Array.Copy(concatenatedBytes, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                    break;
                case EncryptionAlgorithm.RC2:
                    keyBytes = new byte[16];
                    Array.Copy(concatenatedBytes, 0, keyBytes, 0, keyBytes.Length);
                    ivBytes = new byte[8];
                    Array.Copy(concatenatedBytes, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                    break;
                case EncryptionAlgorithm.Rijndael:
                    keyBytes = new byte[32];
                    Array.Copy(concatenatedBytes, 0, keyBytes, 0, keyBytes.Length);
                    ivBytes = new byte[16];
                    Array.Copy(concatenatedBytes, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                    break;
                // A 32-byte decoded TripleDES string gives key bytes 0 to 23 and IV bytes 24 to
                // 31.
                case EncryptionAlgorithm.TripleDES:
                    keyBytes = new byte[24];
                    Array.Copy(concatenatedBytes, 0, keyBytes, 0, keyBytes.Length);
                    ivBytes = new byte[8];
                    Array.Copy(concatenatedBytes, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                    break;
                // RSA has no symmetric key or IV, so both entries stay null.
                case EncryptionAlgorithm.RSA:
                    break;
            }

            return new byte[2][] { keyBytes, ivBytes };
        }
    }
}
