/*
 * Builds a device-backed XML signature provider for a certificate. The signer, RSA or DSA, is
 * chosen from the OID of the certificate's public key algorithm, and the provider is then given
 * the certificate and a digest. An unrecognised algorithm gives null.
 */
using ZalneRio;
using System;

namespace Welvirex.CryptoHW.XmlSigning
{
    public class XmlDeviceSignFactory : ISignatureProviderFactory
    {
        private Device device;
        public XmlDeviceSignFactory(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// This overload always sets SHA-1 as the digest.
        /// </summary>
        public ISignatureProvider GetInstance(CertificateInfo certificateInfo)
        {
            String algorithmOid = certificateInfo.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Value;

            DeviceSigner dev = null;
            switch (algorithmOid)
            {
                case "1.2.840.113549.1.1.1":
                    dev = new XmlRsaSigner(device);
                    break;
                case "1.2.840.10040.4.1":
                    dev = new XmlDsaSigner(device);
                    break;
                default:
                    // Callers must check for null, since no signer exists for any other key
                    // algorithm.
                    return null;

            }
            dev.SigningCertificate = certificateInfo;
            dev.SetDigest(new DotNetSha1Digestor());

            return dev;
        }

        /// <summary>
        /// Picks SHA-256 only when digest equals the SHA-256 algorithm URI exactly, case included;
        /// any other string falls back to SHA-1. For a recognised key, a null digest throws
        /// NullReferenceException at the Equals call.
        /// </summary>
        public ISignatureProvider GetInstance(CertificateInfo certificateInfo,string digest)
        {
            String algorithmOid = certificateInfo.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Value;

            DeviceSigner dev = null;
            switch (algorithmOid)
            {
                case "1.2.840.113549.1.1.1":
                    dev = new XmlRsaSigner(device);
                    break;
                case "1.2.840.10040.4.1":
                    dev = new XmlDsaSigner(device);
                    break;
                default:
                    return null;

            }
            dev.SigningCertificate = certificateInfo;
            if(digest.Equals("http://www.w3.org/2001/04/xmlenc#sha256"))
                dev.SetDigest(new DotNetSha256Digestor());
            else
                dev.SetDigest(new DotNetSha1Digestor());
            return dev;
        }
    }
}
