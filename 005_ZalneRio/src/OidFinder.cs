/*
 * Resolves the digest OID belonging to a signature algorithm, given either a
 * SignatureAlgorithmType value or a signature OID string; the string overload translates to the
 * enum and delegates to the enum overload.
 */
using System;

namespace ZalneRio
{
    public class OidFinder
    {
        /// <summary>
        /// RSA, RSA-PSS, ECDSA and DSA variants that share a hash collapse to one digest OID; enum
        /// values not listed return an empty string rather than throwing.
        /// </summary>
        public static string FindHashOid(SignatureAlgorithmType sat)
        {
            switch (sat)
            {
                case SignatureAlgorithmType.RSAwithMD5:
                    return "1.2.840.113549.2.5";
                case SignatureAlgorithmType.RSAwithSHA1:
                case SignatureAlgorithmType.RSAPSSwithSHA1:
                case SignatureAlgorithmType.ECDSAwithSHA1:
                case SignatureAlgorithmType.DSAwithSHA1:
                    return "1.3.14.3.2.26";
                case SignatureAlgorithmType.RSAwithSHA256:
                case SignatureAlgorithmType.RSAPSSwithSHA256:
                    return "2.16.840.1.101.3.4.2.1";
                case SignatureAlgorithmType.RSAwithSHA384:
                case SignatureAlgorithmType.RSAPSSwithSHA384:
                    return "2.16.840.1.101.3.4.2.2";
                case SignatureAlgorithmType.RSAwithSHA512:
                case SignatureAlgorithmType.RSAPSSwithSHA512:
                    return "2.16.840.1.101.3.4.2.3";
                default:
                    return "";
            }
        }

        public static string FindHashOid(string signatureAlgorithm)
        {
            SignatureAlgorithmType sat;
            // Only four PKCS#1 RSA-with-hash OIDs are recognised. For example,
            // 1.2.840.113549.1.1.11 becomes RSAwithSHA256 and then 2.16.840.1.101.3.4.2.1. Any
            // other string, null included, falls through to a bare Exception.
            if (signatureAlgorithm == "1.2.840.113549.1.1.5")
                sat = SignatureAlgorithmType.RSAwithSHA1;
            else if (signatureAlgorithm == "1.2.840.113549.1.1.11")
                sat = SignatureAlgorithmType.RSAwithSHA256;
            else if (signatureAlgorithm == "1.2.840.113549.1.1.13")
                sat = SignatureAlgorithmType.RSAwithSHA512;
            else if (signatureAlgorithm == "1.2.840.113549.1.1.12")
                sat = SignatureAlgorithmType.RSAwithSHA384;
            else throw new Exception();

            return FindHashOid(sat);
        }
    }
}
