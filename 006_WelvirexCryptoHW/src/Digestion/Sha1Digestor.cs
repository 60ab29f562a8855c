/*
 * Fixes the device digest to SHA-1 with a 20-byte output and its identifier, which DsaSigner.Sign
 * requires and which the DSA and ECDSA signers map to signature identifiers.
 */
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;

namespace Welvirex.CryptoHW.Digestion
{
    public class Sha1Digestor : DeviceDigest
    {
        public Sha1Digestor(Device device) : base(device)
        {
        }

        protected override Mechanism digestMec
        {
            get
            {
                return new Mechanism(CKM.SHA_1);
            }
        }

        public override DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                // A new identifier is built on every read, so changing a returned value leaves
                // later reads untouched.
                DigestAlgorithmIdentifier result = new DigestAlgorithmIdentifier();
                result.Algorithm.Value = "1.3.14.3.2.26";
                return result;
            }
        }

        public override int DigestLength
        {
            get
            {
                return 20;
            }
        }
    }
}
