using System;
using BelmeTo;

namespace ZalneRio
{
    /// <summary>
    /// Picks a digest type from a digest algorithm OID, for IDigestFactory.GetInstance.
    /// </summary>
    public class DigestParameters
    {
        public DigestAlgorithmType DigestType { get; private set; }

        /// <summary>
        /// Only the algorithm OID is read; any parameters in the identifier are ignored.
        /// </summary>
        public DigestParameters(AlgorithmIdentifier algorithm)
            : this(algorithm.Algorithm.Value)
        {
        }

        /// <summary>
        /// An OID that names no known digest throws.
        /// </summary>
        public DigestParameters(string oid)
        {
            // The checks run in this order and the first match wins. RIPEMD-160 is matched only by
            // this exact OID string, and anything unmatched throws.
            if (HashType.IsSha1(oid))
                DigestType = DigestAlgorithmType.Sha1;
            else if (HashType.IsSha224(oid))
                DigestType = DigestAlgorithmType.Sha224;
            else if (HashType.IsSha256(oid))
                DigestType = DigestAlgorithmType.Sha256;
            else if (HashType.IsSha384(oid))
                DigestType = DigestAlgorithmType.Sha384;
            else if (HashType.IsSha512(oid))
                DigestType = DigestAlgorithmType.Sha512;
            else if (HashType.IsMd5(oid))
                DigestType = DigestAlgorithmType.MD5;
            else if (oid == "1.3.36.3.2.1")
                DigestType = DigestAlgorithmType.Ripemd160;
            else
                throw new Exception("özet algoritması desteklenmiyor: " + oid);
        }
    }
}
