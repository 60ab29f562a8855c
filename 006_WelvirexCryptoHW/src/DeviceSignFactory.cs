/*
 * Chooses a device-backed signer from a certificate's public key algorithm OID. GetInstance reads
 * the OID from the certificate's SubjectPublicKeyInfo, builds the matching DeviceSigner subclass
 * around the shared Device, and attaches the certificate so the signer knows which key it signs
 * for.
 */
using ZalneRio;

namespace Welvirex.CryptoHW
{
    public class DeviceSignFactory : ISignatureProviderFactory
    {
        private Device device;
        public DeviceSignFactory(Device device)
        {
            this.device = device;
        }
        /// <summary>
        /// Each call builds a new signer, and every signer from one factory shares the factory's
        /// Device.
        /// </summary>
        public ISignatureProvider GetInstance(CertificateInfo certificateInfo)
        {
            string oid = certificateInfo.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Value;
            DeviceSigner rt = null;
            switch (oid)
            {
                // rsaEncryption, RSASSA-PSS, DSA and id-ecPublicKey are the OIDs supported; any other OID
                // returns null instead of throwing.
                case "1.2.840.113549.1.1.1":
                    rt = new Signing.RsaSigner(device);
                    break;
                case "1.2.840.113549.1.1.10":

                    rt = new Signing.RsaPssSigner(device);
                    break;
                case "1.2.840.10040.4.1":
                    rt = new Signing.DsaSigner(device);
                    break;
                case "1.2.840.10045.2.1":
                    rt = new Signing.EcDsaSigner(device);
                    break;

                default:
                    return null;
            }

            {

                // The certificate is set after construction because the signers are built with the
                // device-only constructor.
                rt.SigningCertificate = certificateInfo;
                return rt;
            }


        }
    }
}
