/*
 * Computes SHA-1 hashes through System.Security.Cryptography and reports the SHA-1 OID; each
 * property get and each Digest call creates new objects.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;

namespace ZalneRio
{
    public class DotNetSha1Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "1.3.14.3.2.26";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            return SHA1.Create().ComputeHash(data);
        }

        public int DigestLength
        {
            get
            {
                // HashSize is in bits, so 160 / 8 gives 20 bytes.
                return (SHA1.Create().HashSize / 8);
            }
        }
    }
}
