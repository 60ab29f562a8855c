/*
 * Abstract base for signers that run on a hardware Device. It holds the device, the signing
 * certificate and a replaceable digest that computeHashToBeEcrypted applies to data, while
 * subclasses supply Algorithm and Sign.
 */
using BelmeTo.CMS;
using SeltaTo.Exceptions;
using ZalneRio;

namespace Welvirex.CryptoHW
{
    public abstract class DeviceSigner : ISignatureProvider
    {
        protected Device device;
        public DeviceSigner(Device device)
        {
            this.device = device;
            // SHA-256 is the default until SetDigest swaps it.
            this.dgst = new DotNetSha256Digestor();
        }

        public DeviceSigner(Device device, CertificateInfo signingCertificate)
            : this(device)
        {
            this.SigningCertificate = signingCertificate;
        }

        protected virtual byte[] computeHashToBeEcrypted(byte[] data)
        {
            return Digest.Digest(data); ;
        }
        public CertificateInfo SigningCertificate { get; set; }

        #region ISignatureProvider Members
        private IDigest dgst;

        public abstract SignatureAlgorithmIdentifier Algorithm { get; }

        public abstract byte[] Sign(byte[] dataToBeSigned);
        public IDigest Digest
        {
            get
            {
                return dgst;
            }
        }

        /// <summary>
        /// Passing null leaves Digest null, and computeHashToBeEcrypted then throws.
        /// </summary>
        public void SetDigest(IDigest IDigest)
        {
            dgst = IDigest;
        }

        #endregion
    }
}
