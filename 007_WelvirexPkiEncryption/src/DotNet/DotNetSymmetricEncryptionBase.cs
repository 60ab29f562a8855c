/*
 * Wraps a .NET SymmetricAlgorithm so that a whole buffer is encrypted or decrypted in one call.
 * The constructor takes the provider from a subclass. It applies the key and IV decoded from the
 * parameters' encryption string, then builds an encryptor and decryptor pair. Those transforms
 * capture the key and IV when they are created, so every key or IV change rebuilds them before the
 * next Encrypt or Decrypt.
 */
using Welvirex.Pki.Encryption.Interfaces;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Welvirex.Pki.Encryption.DotNet
{
    public abstract class DotNetSymmetricEncryptionBase : ISymmetricEncryption
    {
        protected SymmetricAlgorithm algorithm;
        /// <summary>
        /// Built by createEncAndDec and replaced on each Key or IV change; an older transform would
        /// keep the old key.
        /// </summary>
        protected ICryptoTransform encryptor;
        protected ICryptoTransform decryptor;

        public DotNetSymmetricEncryptionBase(SymmetricAlgorithm algorithm, EncryptionParams parameters)
        {
            this.algorithm = algorithm;
            this.setKeyAndIV(parameters);
            this.createEncAndDec();
        }

        #region ISymmetricEncryption Members

        public byte[] Key
        {
            get
            {
                return algorithm.Key;
            }
            set
            {
                // This compares array references, not contents, so assigning an equal key held in
                // a different array still rebuilds the transforms.
                if (algorithm.Key != value)
                {
                    algorithm.Key = value;
                    this.createEncAndDec();
                }
            }
        }

        public byte[] IV
        {
            get
            {
                return algorithm.IV;
            }
            set
            {
                if (algorithm.IV != value)
                {
                    algorithm.IV = value;
                    this.createEncAndDec();
                }
            }
        }

        public void GenerateIV()
        {
            this.algorithm.GenerateIV();
            createEncAndDec();
        }

        public void GenerateKey()
        {
            this.algorithm.GenerateKey();
            this.createEncAndDec();
        }

        #endregion

        private void createEncAndDec()
        {
            this.encryptor = algorithm.CreateEncryptor();
            this.decryptor = algorithm.CreateDecryptor();
        }

        private void setKeyAndIV(EncryptionParams parameters)
        {
            // With no encryption string, the algorithm keeps the key and IV it already has;
            // callers can read them through Key and IV or replace them.
            if (!string.IsNullOrEmpty(parameters.SymmetricEncryptionString))
            {
                byte[][] encInfo = SymmetricEncryptionString.DeconstructEncryptionString(parameters.EncryptionAlgorithm, parameters.SymmetricEncryptionString);

                this.Key = encInfo[0];
                this.IV = encInfo[1];
            }
        }

        #region IEncryption Encrypt Decrypt

        public byte[] Encrypt(byte[] dataToBeEncrypted)
        {
            // TransformFinalBlock handles the whole buffer at once and applies the algorithm's
            // padding, so the output may be up to one block longer than the input.
            return encryptor.TransformFinalBlock(dataToBeEncrypted, 0, dataToBeEncrypted.Length);
        }

        public byte[] Decrypt(byte[] dataToBeDecrypted)
        {
            return decryptor.TransformFinalBlock(dataToBeDecrypted, 0, dataToBeDecrypted.Length);
        }

        #endregion
    }
}
