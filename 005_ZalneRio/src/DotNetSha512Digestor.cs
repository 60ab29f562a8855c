/*
 * Computes SHA-512 hashes through System.Security.Cryptography and reports the SHA-512 OID;
 * nothing is cached, so each call builds new objects.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;

namespace ZalneRio
{
    public class DotNetSha512Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "2.16.840.1.101.3.4.2.3";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            return SHA512.Create().ComputeHash(data);
        }

        public int DigestLength
        {
            get
            {
                // HashSize is in bits, so 512 / 8 gives 64 bytes.
                return (SHA512.Create().HashSize / 8);
            }
        }
    }
}
