using BelmeTo.CMS;
using Org.BouncyCastle.Security;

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
            return DigestUtilities.CalculateDigest("SHA-224", data);
        }

        public int DigestLength
        {
            get
            {
                return DigestUtilities.GetDigest("SHA-224").GetDigestSize();
            }
        }
    }
}
