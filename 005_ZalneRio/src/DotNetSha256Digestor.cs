/*
 * Computes SHA-256 hashes through System.Security.Cryptography and reports the SHA-256 OID,
 * creating a new hasher or identifier on every call.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;

namespace ZalneRio
{
    public class DotNetSha256Digestor : IDigest
    {
        public byte[] Digest(byte[] data)
        {
            return SHA256.Create().ComputeHash(data);
        }

        public int DigestLength
        {
            get
            {
                // HashSize is in bits, so 256 / 8 gives 32 bytes, which Mgf1 uses as its block
                // size.
                return (SHA256.Create().HashSize / 8);
            }
        }

        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier a = new DigestAlgorithmIdentifier();
                a.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
                return a;
            }
        }
    }
}
