/*
 * Converts between a combined signature AlgorithmIdentifier and a pair of key-algorithm and digest
 * identifiers. GetSigAlgId and GetDigestAlgId split a combined identifier, and ToSignature joins a
 * pair back together. For example, 1.2.840.113549.1.1.11 splits into rsaEncryption plus SHA-256
 * and rejoins as 1.2.840.113549.1.1.11. RSA-PSS, ECDSA and DSA identifiers pass whole through the
 * split, and ToSignature copies them back.
 */
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.Pkcs1;
using System;

namespace ZalneRio
{
    public class SignatureAlgorithmUtil
    {
        public static AlgorithmIdentifier ToSignature(SignatureAlgorithmIdentifier sid, DigestAlgorithmIdentifier did)
        {
            AlgorithmIdentifier sig = new AlgorithmIdentifier();

            // rsaEncryption alone names no hash, so the RSA-with-hash OID is chosen from the
            // digest. SHA-1 gives .5, SHA-224 gives .14, SHA-256 gives .11, SHA-384 gives .12 and
            // SHA-512 gives .13; any other digest OID throws.
            if (sid.Algorithm.Value == "1.2.840.113549.1.1.1")
            {
                if (did.Algorithm.Value == "1.3.14.3.2.26")
                    sig.Algorithm.Value = "1.2.840.113549.1.1.5";
                else if (did.Algorithm.Value == "2.16.840.1.101.3.4.2.4")
                    sig.Algorithm.Value = "1.2.840.113549.1.1.14";
                else if (did.Algorithm.Value == "2.16.840.1.101.3.4.2.1")
                    sig.Algorithm.Value = "1.2.840.113549.1.1.11";
                else if (did.Algorithm.Value == "2.16.840.1.101.3.4.2.2")
                    sig.Algorithm.Value = "1.2.840.113549.1.1.12";
                else if (did.Algorithm.Value == "2.16.840.1.101.3.4.2.3")
                    sig.Algorithm.Value = "1.2.840.113549.1.1.13";
                else
                    throw new Exception("desteklenmeyen ozet algoritmasi");
            }
            else if (sid.Algorithm.Value == "1.2.840.113549.1.1.10")
            {
                RsaSsaPssParams param = new RsaSsaPssParams();
                // RSA-PSS carries its hash in its parameters, so they must be present and decode
                // as RsaSsaPssParams, and the hash they name must equal the requested digest.
                if (sid.Parameters.RawData == null)
                    throw new Exception("RsaSsaPssParams must be encoded");
                param.Decode(sid.Parameters.Encode());

                if (((AlgorithmIdentifier)param.HashAlgorithm).Algorithm.Value != did.Algorithm.Value)
                    throw new Exception("digest algorithm uyumsuzluğu");

                HashAlgorithm hashAlg = new HashAlgorithm();
                // The mask generation algorithm's parameters hold MGF1's inner hash. They are
                // decoded as a HashAlgorithm and must name the same digest too.
                hashAlg.Decode(((AlgorithmIdentifier)param.MaskGenAlgorithm).Parameters.Encode());
                if (((AlgorithmIdentifier)hashAlg).Algorithm.Value != did.Algorithm.Value)
                    throw new Exception("digest algorithm uyumsuzluğu");

                // Once both hashes agree, the PSS identifier is copied whole by encoding and
                // decoding, keeping its parameters, and returned at once.
                sig.Decode(sid.Encode());
                return sig;
            }

            // A result of the rsaEncryption branch matches neither this check nor the next, so it
            // comes back with only Algorithm set. ECDSA OIDs already fix the hash and are copied
            // unchanged, parameters included.
            if (sid.Algorithm.Value == "1.2.840.10045.4.1" || sid.Algorithm.Value == "1.2.840.10045.4.3.1" ||
                sid.Algorithm.Value == "1.2.840.10045.4.3.2" || sid.Algorithm.Value == "1.2.840.10045.4.3.3" ||
                sid.Algorithm.Value == "1.2.840.10045.4.3.4")
            {
                sig.Decode(sid.Encode());
            }

            // dsa-with-sha1 and the DSA with SHA-224 and SHA-256 OIDs keep their OID but get
            // Parameters.RawData set to null instead of copying it from sid.
            if (sid.Algorithm.Value == "1.2.840.10040.4.3" || sid.Algorithm.Value == "2.16.840.1.101.3.4.3.1" ||
                sid.Algorithm.Value == "2.16.840.1.101.3.4.3.2")
            {
                sig.Algorithm.Value = sid.Algorithm.Value;
                sig.Parameters.RawData = null;
            }
            // A sid that matches no branch comes back as the newly built identifier with nothing
            // assigned.
            return sig;
        }

        public static DigestAlgorithmIdentifier GetDigestAlgId(AlgorithmIdentifier signatureAlgoritm)
        {
            DigestAlgorithmIdentifier did = new DigestAlgorithmIdentifier();
            // Every RSA, DSA and ECDSA OID that shares a hash maps to one digest OID; for example,
            // 1.2.840.10045.4.3.2 gives 2.16.840.1.101.3.4.2.1.
            switch (signatureAlgoritm.Algorithm.Value)
            {
                case "1.2.840.113549.1.1.5":
                case "1.2.840.10040.4.3":
                case "1.2.840.10045.4.1":
                    did.Algorithm.Value = "1.3.14.3.2.26";
                    break;
                case "1.2.840.113549.1.1.14":
                case "2.16.840.1.101.3.4.3.1":
                case "1.2.840.10045.4.3.1":
                    did.Algorithm.Value = "2.16.840.1.101.3.4.2.4";
                    break;
                case "1.2.840.113549.1.1.11":
                case "2.16.840.1.101.3.4.3.2":
                case "1.2.840.10045.4.3.2":
                    did.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
                    break;
                case "1.2.840.113549.1.1.12":
                case "1.2.840.10045.4.3.3":
                    did.Algorithm.Value = "2.16.840.1.101.3.4.2.2";
                    break;
                case "1.2.840.113549.1.1.13":
                case "1.2.840.10045.4.3.4":
                    did.Algorithm.Value = "2.16.840.1.101.3.4.2.3";
                    break;
                case "1.2.840.113549.1.1.4":
                    did.Algorithm.Value = "1.2.840.113549.2.5";
                    break;
                case "1.2.840.113549.1.1.10":
                    RsaSsaPssParams param = new RsaSsaPssParams();
                    if (signatureAlgoritm.Parameters.RawData == null)
                        throw new Exception("RsaSsaPssParams must be encoded");
                    // A PSS OID names no hash, so the digest is taken from the decoded parameters'
                    // hashAlgorithm; missing parameters throw.
                    param.Decode(signatureAlgoritm.Parameters.Encode());
                    did.Algorithm.Value = param.HashAlgorithm.Algorithm.Value;
                    break;
                // An unrecognised OID returns the identifier with Algorithm unset instead of
                // throwing.
                default:
                    break;
            }

            return did;
        }

        public static SignatureAlgorithmIdentifier GetSigAlgId(AlgorithmIdentifier signatureAlgoritm)
        {
            SignatureAlgorithmIdentifier sid = new SignatureAlgorithmIdentifier();
            // RSA PKCS#1 OIDs collapse to rsaEncryption with no parameters, because ToSignature
            // rebuilds the full OID from the digest.
            switch (signatureAlgoritm.Algorithm.Value)
            {
                case "1.2.840.113549.1.1.5":
                case "1.2.840.113549.1.1.14":
                case "1.2.840.113549.1.1.11":
                case "1.2.840.113549.1.1.12":
                case "1.2.840.113549.1.1.13":
                case "1.2.840.113549.1.1.4":
                    sid.Algorithm.Value = "1.2.840.113549.1.1.1";
                    break;
                case "1.2.840.10040.4.3":
                case "2.16.840.1.101.3.4.3.1":
                case "2.16.840.1.101.3.4.3.2":
                case "1.2.840.10045.4.1":
                case "1.2.840.10045.4.3.1":
                case "1.2.840.10045.4.3.2":
                case "1.2.840.10045.4.3.3":
                case "1.2.840.10045.4.3.4":
                case "1.2.840.113549.1.1.10":
                    // DSA, ECDSA and PSS identifiers are copied whole, which keeps the PSS
                    // parameters that ToSignature later checks against the digest.
                    sid.Decode(signatureAlgoritm.Encode());
                    break;
                default:
                    break;
            }

            return sid;
        }
    }
}
