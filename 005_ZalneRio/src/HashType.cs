/*
 * Sorts an OID string into a hash family. Each check accepts either the bare digest OID or a
 * signature-algorithm OID that names that hash, so one check covers both kinds of identifier.
 * Matching is exact string equality, so a null, empty or padded OID returns false.
 */
namespace ZalneRio
{
    public static class HashType
    {
        public static bool IsSha1(string oid)
        {
            // Three OIDs count as SHA-1 here: the digest OID, sha1WithRSAEncryption and
            // dsa-with-sha1.
            if (oid == "1.3.14.3.2.26" || oid == "1.2.840.113549.1.1.5" || oid == "1.2.840.10040.4.3")
                return true;
            return false;
        }

        /// <summary>
        /// This check and the ones after it pair a digest OID with its PKCS#1 RSA-with-hash OID;
        /// for example, IsSha256 accepts 2.16.840.1.101.3.4.2.1 and 1.2.840.113549.1.1.11.
        /// </summary>
        public static bool IsSha224(string oid)
        {
            if (oid == "2.16.840.1.101.3.4.2.4" || oid == "1.2.840.113549.1.1.14")
                return true;
            return false;
        }

        public static bool IsSha256(string oid)
        {
            if (oid == "2.16.840.1.101.3.4.2.1" || oid == "1.2.840.113549.1.1.11")
                return true;
            return false;
        }

        public static bool IsSha384(string oid)
        {
            if (oid == "2.16.840.1.101.3.4.2.2" || oid == "1.2.840.113549.1.1.12")
                return true;
            return false;
        }

        public static bool IsSha512(string oid)
        {
            if (oid == "2.16.840.1.101.3.4.2.3" || oid == "1.2.840.113549.1.1.13")
                return true;
            return false;
        }

        public static bool IsMd2(string oid)
        {
            if (oid == "1.2.840.113549.2.2" || oid == "1.2.840.113549.1.1.2")
                return true;
            return false;
        }

        public static bool IsMd5(string oid)
        {
            if (oid == "1.2.840.113549.2.5" || oid == "1.2.840.113549.1.1.4")
                return true;
            return false;
        }
    }
}
