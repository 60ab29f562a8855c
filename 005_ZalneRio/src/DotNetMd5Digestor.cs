/*
 * Computes MD5 hashes through System.Security.Cryptography and describes them with the MD5 digest
 * OID; every member builds its own objects on each call.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;

namespace ZalneRio
{
    public class DotNetMd5Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "1.2.840.113549.2.5";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            return MD5.Create().ComputeHash(data);
        }

        public int DigestLength
        {
            get
            {
                // HashSize is in bits, so 128 / 8 gives 16 bytes.
                return (MD5.Create().HashSize / 8);
            }
        }
    }
}
