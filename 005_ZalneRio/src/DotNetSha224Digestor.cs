using BelmeTo.CMS;
using Org.BouncyCastle.Crypto.Digests;

namespace ZalneRio
{
    /// <summary>
    /// SHA-224 digestor identified by its digest OID. .NET has no SHA-224, so BouncyCastle computes it.
    /// </summary>
    public class DotNetSha224Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "2.16.840.1.101.3.4.2.4";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            // A new digest object per call, so one digestor carries no state between calls.
            Sha224Digest sha = new Sha224Digest();
            sha.BlockUpdate(data, 0, data.Length);
            byte[] result = new byte[sha.GetDigestSize()];
            sha.DoFinal(result, 0);
            return result;
        }

        public int DigestLength
        {
            get
            {
                return new Sha224Digest().GetDigestSize();
            }
        }
    }
}
