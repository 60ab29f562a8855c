/*
 * Fixes the device digest to SHA-512 with a 64-byte output and its identifier, which EcDsaSigner
 * maps to an ECDSA signature identifier and DsaSigner rejects.
 */
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;

namespace Welvirex.CryptoHW.Digestion
{
    public class Sha512Digestor : DeviceDigest
    {
        public Sha512Digestor(Device device) : base(device)
        {
        }

        protected override Mechanism digestMec
        {
            get
            {
                return new Mechanism(CKM.SHA512);
            }
        }

        public override DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier result = new DigestAlgorithmIdentifier();
                result.Algorithm.Value = "2.16.840.1.101.3.4.2.3";

                return result;
            }
        }

        public override int DigestLength
        {
            get
            {
                // RsaPssSigner uses this as both hash and salt size, so its encoded block needs at
                // least 64 + 64 + 2 = 130 bytes.
                return 64;
            }
        }
    }
}
