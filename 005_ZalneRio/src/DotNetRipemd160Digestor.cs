using BelmeTo.CMS;
using Org.BouncyCastle.Crypto.Digests;

namespace ZalneRio
{
    /// <summary>
    /// RIPEMD-160 digestor identified by its digest OID. .NET has no RIPEMD-160, so BouncyCastle computes it.
    /// </summary>
    public class DotNetRipemd160Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "1.3.36.3.2.1";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            // A new digest object per call, so one digestor carries no state between calls.
            RipeMD160Digest sha = new RipeMD160Digest();
            sha.BlockUpdate(data, 0, data.Length);
            byte[] result = new byte[sha.GetDigestSize()];
            sha.DoFinal(result, 0);
            return result;
        }

        public int DigestLength
        {
            get
            {
                return new RipeMD160Digest().GetDigestSize();
            }
        }
    }
}
