/*
 * Fixes the device digest to MD5, reporting its identifier and a 16-byte output size that callers
 * use to label and size digests.
 */
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;

namespace Welvirex.CryptoHW.Digestion
{
	public class MD5Digestor : DeviceDigest
	{
        public MD5Digestor(Device device) : base(device)
        {
        }

        protected override Mechanism digestMec
        {
            get
            {
                return new Mechanism(CKM.MD5);
            }
        }

        public override DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier result = new DigestAlgorithmIdentifier();
                // The standard MD5 object identifier; it must name the same algorithm as the
                // mechanism so that labelled digests match their bytes.
                result.Algorithm.Value = "1.2.840.113549.2.5";

                return result;
            }
        }

        public override int DigestLength
        {
            get
            {
                return 16;
            }
        }
	}
}
