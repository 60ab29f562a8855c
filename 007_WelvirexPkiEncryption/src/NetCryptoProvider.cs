/*
 * Encrypts and decrypts with a .NET symmetric provider in CBC mode, deriving the key from the text
 * in KeyInfo on every call. Each Encrypt or Decrypt first stretches or cuts that text to a legal
 * key length. It then derives key bytes from the text with PasswordDeriveBytes and sets a fixed IV
 * sized to the algorithm's block. Decrypt reports failures by returning null instead of throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Welvirex.Pki.Encryption
{
    [Obsolete]
    public class NetCryptoProvider : ICryptoProvider
    {
        private SymmetricAlgorithm cryptoService;
        private EncryptionAlgorithm algorithm;
        private string keyInfo;

        #region Constructor Methods

        /// <summary>
        /// Only the four symmetric members are accepted; getAlgorithm throws for RSA and TANIMSIZ.
        /// </summary>
        public NetCryptoProvider(string symmetricCryptoKey, EncryptionAlgorithm algorithm)
        {
            this.cryptoService = getAlgorithm(algorithm);
            this.cryptoService.Mode = CipherMode.CBC;
            this.algorithm = algorithm;
            this.keyInfo = symmetricCryptoKey;
        }

        #endregion

        #region Private Methods

        private SymmetricAlgorithm getAlgorithm(EncryptionAlgorithm serviceProvider)
        {
            switch (serviceProvider)
            {
                case EncryptionAlgorithm.Rijndael:
                    return new RijndaelManaged();
                case EncryptionAlgorithm.RC2:
                    return new RC2CryptoServiceProvider();
                case EncryptionAlgorithm.DES:
                    return new DESCryptoServiceProvider();
                case EncryptionAlgorithm.TripleDES:
                    return new TripleDESCryptoServiceProvider();
                default:
                    throw new Exception("Unknown Encryption algorithm!");
            }
        }

        /// <summary>
        /// Encrypt and Decrypt both set this same IV, so data encrypted by one instance decrypts
        /// with any instance holding the same key text. The IV is 16 bytes for Rijndael and 8 for
        /// the others, matching their default block sizes.
        /// </summary>
        private void setLegalIV()
        {
            switch (this.algorithm)
            {
                case EncryptionAlgorithm.Rijndael:
                    this.cryptoService.IV = new byte[] { 15, 111, 19, 46, 53, 194, 205, 249, 5, 70, 156, 234, 168, 75, 115, 204 };
                    break;
                default:
                    this.cryptoService.IV = new byte[] { 15, 111, 19, 46, 53, 194, 205, 249 };
                    break;
            }

        }

        /// <summary>
        /// Pads with zeros to the next multiple of 8 and always adds at least one byte. For
        /// example, 13 bytes get 3 more to make 16, while 16 bytes get a full 8 to make 24.
        /// </summary>
        private byte[] setLength(byte[] input)
        {
            int length = input.Length;
            int diff = 8 - (length % 8);

            List<byte> bytes = new List<byte>(input);
            bytes.AddRange(new byte[diff]);

            return bytes.ToArray();
        }

        /// <summary>
        /// Only the first LegalKeySizes entry is used. Text longer than maxSize bits is cut,
        /// shorter text is padded with '*' up to a legal step, and text exactly at maxSize is kept.
        /// Rijndael allows 128 to 256 bits in 64-bit steps. There, 'secret12345' is 88 bits, at or
        /// below minSize, so it becomes the 16 characters 'secret12345*****'.
        /// </summary>
        private byte[] getLegalKey()
        {
            if (cryptoService.LegalKeySizes.Length > 0)
            {
                Int32 minSize = cryptoService.LegalKeySizes[0].MinSize;
                Int32 maxSize = cryptoService.LegalKeySizes[0].MaxSize;
                Int32 skipSize = cryptoService.LegalKeySizes[0].SkipSize;
                // Each character counts as 8 bits, so the text length in characters stands in for
                // the key size in bytes.
                Int32 keySize = this.keyInfo.Length * 8;

                if (keySize > maxSize)
                {
                    // keyInfo is overwritten here and in the padding below, so KeyInfo and later
                    // calls see the cut or padded text.
                    this.keyInfo = this.keyInfo.Substring(0, maxSize / 8);
                }
                else if (keySize < maxSize)
                {
                    Int32 optimalKeySize = 0;
                    if (keySize <= minSize)
                    {
                        optimalKeySize = minSize;
                    }
                    else
                    {
                        // A 20-character text of 160 bits becomes 160 - 32 + 64 = 192 bits. A size
                        // already on a step still moves up one step: 192 bits becomes 192 - 0 + 64
                        // = 256.
                        optimalKeySize = keySize - keySize % skipSize + skipSize;
                    }
                    if (keySize < optimalKeySize)
                    {
                        this.keyInfo = this.keyInfo.PadRight(optimalKeySize / 8, '*');
                    }
                }
            }
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(this.keyInfo, Encoding.ASCII.GetBytes(""));
            // Requesting keyInfo.Length bytes turns the adjusted character count into a key of the
            // same byte length; 16 characters give a 16-byte, 128-bit key.
            return pdb.GetBytes(this.keyInfo.Length);

        }

        #endregion

        #region ICryptoProvider Members

        public string KeyInfo
        {
            get
            {
                return this.keyInfo;
            }
            set
            {
                this.keyInfo = value;
            }
        }

        public byte[] Encrypt(byte[] plainData)
        {
            byte[] key = this.getLegalKey();

            // Key and IV are set before CreateEncryptor because the transform takes them when it
            // is created.
            this.cryptoService.Key = key;
            this.setLegalIV();
            ICryptoTransform encryptor = cryptoService.CreateEncryptor();
            MemoryStream memStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);

            cStream.Write(plainData, 0, plainData.Length);
            // FlushFinalBlock writes the last padded block; without it, memStream would lack the
            // final block.
            cStream.FlushFinalBlock();

            return memStream.ToArray();
        }

        public byte[] Decrypt(byte[] cryptoByte)
        {
            byte[] key = this.getLegalKey();
            this.cryptoService.Key = key;
            this.setLegalIV();
            ICryptoTransform decryptor = cryptoService.CreateDecryptor();
            try
            {
                BinaryReader bReader = new BinaryReader(new CryptoStream(new MemoryStream(cryptoByte, 0, cryptoByte.Length), decryptor, CryptoStreamMode.Read));

                List<byte> bytes = new List<byte>();

                try
                {
                    // Reads one byte at a time until the stream ends; EndOfStreamException marks
                    // normal completion.
                    while (true)
                    {
                        bytes.Add(bReader.ReadByte());
                    }
                }
                catch (EndOfStreamException)
                { }
                catch (Exception)
                {
                    // Any other error while reading, such as a CryptographicException from bad
                    // padding, which a wrong key often causes, gives null.
                    return null;
                }

                return bytes.ToArray();
            }
            catch
            {
                // Failures while setting up the reader also return null, so callers must check for
                // null rather than catch an exception.
                return null;
            }
        }

        #endregion
    }
}
