using BelmeTo.CMS;
using Org.BouncyCastle.Security;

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
            return DigestUtilities.CalculateDigest("RIPEMD160", data);
        }

        public int DigestLength
        {
            get
            {
                return DigestUtilities.GetDigest("RIPEMD160").GetDigestSize();
            }
        }
    }
}
