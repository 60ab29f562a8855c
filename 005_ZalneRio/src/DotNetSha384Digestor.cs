/*
 * Computes SHA-384 hashes through System.Security.Cryptography and reports the SHA-384 OID;
 * nothing is cached, so each call builds new objects.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;


namespace ZalneRio
{
    public class DotNetSha384Digestor : IDigest
    {
        public DigestAlgorithmIdentifier Algorithm
        {
            get
            {
                DigestAlgorithmIdentifier digestAlg = new DigestAlgorithmIdentifier();
                digestAlg.Algorithm.Value = "2.16.840.1.101.3.4.2.2";
                return digestAlg;
            }
        }

        public byte[] Digest(byte[] data)
        {
            return SHA384.Create().ComputeHash(data);
        }

        public int DigestLength
        {
            get
            {
                // HashSize is in bits, so 384 / 8 gives 48 bytes.
                return (SHA384.Create().HashSize / 8);
            }
        }
    }
}
