/*
 * Holds dotted object identifier strings as compile-time constants, grouped into nested static
 * classes by arc or standard: SEC and ANSI X9.62 curves, ECDSA and DSA signatures, X.520 attribute
 * types, X.509 extensions, digest algorithms, PKCS #1, #7 and #9 with the S/MIME arcs, PKIX and
 * ETSI qualified-certificate statements. There are no methods and no mutable state. Each constant
 * stores the whole dotted string, so the class nesting only groups names and never adds a prefix
 * to a value. An identifier matches a constant only when the two strings are equal in full.
 */
namespace ZalneRio
{
    /// <summary>
    /// Because the class is static and has only const members, it cannot be instantiated. C# copies
    /// each const into every assembly that uses it at compile time, so a changed value reaches
    /// those assemblies only after they are rebuilt.
    /// </summary>
    public static class Oids
    {
        #region Constants

        /// <summary>
        /// SOD and TkNes sit directly under Oids rather than in a nested class, so callers write
        /// Oids.SOD and Oids.TkNes.
        /// </summary>
        public const string SOD = "2.23.136.1.1.1";

        //NES 에서 사용하는 OID
        //=====================
        public const string TkNes = "2.16.792.1.61.0.1.5070.1.1";
        //=====================

        public static class CerticomEC
        {
            /// <summary>
            /// The value constant here and in the other nested classes holds the parent arc itself.
            /// A prefix test built from it needs a trailing dot:
            /// "1.3.132.0.10".StartsWith("1.3.132.0.1") is true, yet SecP256k1 and SecT163k1 are
            /// different curves.
            /// </summary>
            public const string value = "1.3.132.0";

            public const string SecT163k1 = "1.3.132.0.1";
            public const string SecT163r1 = "1.3.132.0.2";
            public const string SecT239k1 = "1.3.132.0.3";
            public const string SecT113r1 = "1.3.132.0.4";
            public const string SecT113r2 = "1.3.132.0.5";
            public const string SecP112r1 = "1.3.132.0.6";
            public const string SecP112r2 = "1.3.132.0.7";
            public const string SecP160r1 = "1.3.132.0.8";
            public const string SecP160k1 = "1.3.132.0.9";
            public const string SecP256k1 = "1.3.132.0.10";
            public const string SecT163r2 = "1.3.132.0.15";
            public const string SecT283k1 = "1.3.132.0.16";
            public const string SecT283r1 = "1.3.132.0.17";
            public const string SecT131r1 = "1.3.132.0.22";
            public const string SecT131r2 = "1.3.132.0.23";
            public const string SecT193r1 = "1.3.132.0.24";
            public const string SecT193r2 = "1.3.132.0.25";
            public const string SecT233k1 = "1.3.132.0.26";
            public const string SecT233r1 = "1.3.132.0.27";
            public const string SecP128r1 = "1.3.132.0.28";
            public const string SecP128r2 = "1.3.132.0.29";
            public const string SecP160r2 = "1.3.132.0.30";
            public const string SecP192k1 = "1.3.132.0.31";
            public const string SecP224k1 = "1.3.132.0.32";
            public const string SecP224r1 = "1.3.132.0.33";
            public const string SecP384r1 = "1.3.132.0.34";
            public const string SecP521r1 = "1.3.132.0.35";
            public const string SecT409k1 = "1.3.132.0.36";
            public const string SecT409r1 = "1.3.132.0.37";
            public const string SecT571k1 = "1.3.132.0.38";
            public const string SecT571r1 = "1.3.132.0.39";
            /// <summary>
            /// These last two entries are not under 1.3.132.0. They hold the same strings as
            /// X9_62.curves.prime.prime192v1 and prime256v1, so both names match the same curve
            /// identifier, and a prefix test on CerticomEC.value misses them.
            /// </summary>
            public const string SecP192r1 = "1.2.840.10045.3.1.1";
            public const string SecP256r1 = "1.2.840.10045.3.1.7";
        }

        /// <summary>
        /// Groups the ANSI X9.62 arc 1.2.840.10045 by sub-arc: field types under .1, key types
        /// under .2, curves under .3 and signature algorithms under .4.
        /// </summary>
        public static class X9_62
        {
            public const string value = "1.2.840.10045";

            public static class curves
            {
                public const string value = "1.2.840.10045.3";

                /// <summary>
                /// Binary-field curves sit under arc .3.0, with one constant for each final arc
                /// from .1 through .20.
                /// </summary>
                public static class characteristicTwo
                {
                    public const string value = "1.2.840.10045.3.0";

                    /// <summary>
                    /// Entries 1 to 9 compare exactly with a parsed identifier such as
                    /// "1.2.840.10045.3.0.1".
                    /// </summary>
                    public const string c2pnb163v1 = "1.2.840.10045.3.0.1";
                    public const string c2pnb163v2 = "1.2.840.10045.3.0.2";
                    public const string c2pnb163v3 = "1.2.840.10045.3.0.3";
                    public const string c2pnb176w1 = "1.2.840.10045.3.0.4";
                    public const string c2tnb191v1 = "1.2.840.10045.3.0.5";
                    public const string c2tnb191v2 = "1.2.840.10045.3.0.6";
                    public const string c2tnb191v3 = "1.2.840.10045.3.0.7";
                    public const string c2onb191v4 = "1.2.840.10045.3.0.8";
                    public const string c2onb191v5 = "1.2.840.10045.3.0.9";
                    /// <summary>
                    /// Entries 10 to 20 begin with the same characters as c2pnb163v1,
                    /// "1.2.840.10045.3.0.1". Only exact equality, not a prefix test, tells them
                    /// apart.
                    /// </summary>
                    public const string c2pnb208w1 = "1.2.840.10045.3.0.10";
                    public const string c2tnb239v1 = "1.2.840.10045.3.0.11";
                    public const string c2tnb239v2 = "1.2.840.10045.3.0.12";
                    public const string c2tnb239v3 = "1.2.840.10045.3.0.13";
                    public const string c2onb239v4 = "1.2.840.10045.3.0.14";
                    public const string c2onb239v5 = "1.2.840.10045.3.0.15";
                    public const string c2pnb272w1 = "1.2.840.10045.3.0.16";
                    public const string c2pnb304w1 = "1.2.840.10045.3.0.17";
                    public const string c2tnb359v1 = "1.2.840.10045.3.0.18";
                    public const string c2pnb368w1 = "1.2.840.10045.3.0.19";
                    public const string c2tnb431r1 = "1.2.840.10045.3.0.20";
                }

                /// <summary>
                /// Prime-field curves sit under arc .3.1, numbered .1 to .7. prime192v1 and
                /// prime256v1 share their strings with two CerticomEC constants.
                /// </summary>
                public static class prime
                {
                    public const string value = "1.2.840.10045.3.1";

                    public const string prime192v1 = "1.2.840.10045.3.1.1";
                    public const string prime192v2 = "1.2.840.10045.3.1.2";
                    public const string prime192v3 = "1.2.840.10045.3.1.3";
                    public const string prime239v1 = "1.2.840.10045.3.1.4";
                    public const string prime239v2 = "1.2.840.10045.3.1.5";
                    public const string prime239v3 = "1.2.840.10045.3.1.6";
                    public const string prime256v1 = "1.2.840.10045.3.1.7";
                }
            }

            /// <summary>
            /// primeField is a leaf identifier. characteristicTwoField is itself an arc, and its
            /// basis identifiers sit two levels deeper, under .1.2.3.
            /// </summary>
            public static class fieldType
            {
                public const string value = "1.2.840.10045.1";

                public const string primeField = "1.2.840.10045.1.1";

                public static class characteristicTwoField
                {
                    public const string value = "1.2.840.10045.1.2";

                    public static class characteristicTwoBasis
                    {
                        public const string value = "1.2.840.10045.1.2.3";

                        public const string gnBasis = "1.2.840.10045.1.2.3.1";
                        public const string tpBasis = "1.2.840.10045.1.2.3.2";
                        public const string ppBasis = "1.2.840.10045.1.2.3.3";
                    }
                }
            }

            /// <summary>
            /// ecPublicKey is the only key type listed under the .2 arc.
            /// </summary>
            public static class keyType
            {
                public const string value = "1.2.840.10045.2";

                public const string ecPublicKey = "1.2.840.10045.2.1";
            }

            /// <summary>
            /// ecdsaWithSpecified (.4.3) is also the arc for the SHA-2 variants in ecdsaWithSha2,
            /// numbered .1 to .4 for SHA-224, SHA-256, SHA-384 and SHA-512.
            /// </summary>
            public static class signatures
            {
                public const string value = "1.2.840.10045.4";

                public const string ecdsaWithSha1 = "1.2.840.10045.4.1";
                public const string ecdsaWithRecommended = "1.2.840.10045.4.2";
                public const string ecdsaWithSpecified = "1.2.840.10045.4.3";

                public static class ecdsaWithSha2
                {
                    /// <summary>
                    /// With no access modifier this const is private, so code outside the class
                    /// cannot read it. Its string equals signatures.ecdsaWithSpecified, which is
                    /// the public name for the same arc.
                    /// </summary>
                    const string value = "1.2.840.10045.4.3";

                    public const string ecdsaWithSha224 = "1.2.840.10045.4.3.1";
                    public const string ecdsaWithSha256 = "1.2.840.10045.4.3.2";
                    public const string ecdsaWithSha384 = "1.2.840.10045.4.3.3";
                    public const string ecdsaWithSha512 = "1.2.840.10045.4.3.4";
                }
            }
        }

        /// <summary>
        /// X.520 attribute type identifiers under arc 2.5.4, the types that label the components of
        /// distinguished names.
        /// </summary>
        public static class at
        {
            public const string value = "2.5.4";

            public const string commonName = "2.5.4.3";
            public const string surname = "2.5.4.4";
            public const string serialNumber = "2.5.4.5";
            public const string countryName = "2.5.4.6";
            public const string localityName = "2.5.4.7";
            public const string stateOrProvinceName = "2.5.4.8";
            public const string streetAddress = "2.5.4.9";
            public const string organizationName = "2.5.4.10";
            public const string organizationalUnitName = "2.5.4.11";
            public const string title = "2.5.4.12";
            public const string description = "2.5.4.13";
            /// <summary>
            /// This constant shares its name with pkcs1.pkcs9.extensionRequest but holds a
            /// different string, so the two never compare equal. Choose between them by full path.
            /// </summary>
            public const string extensionRequest = "2.5.4.14";
        }

        /// <summary>
        /// X.509 certificate and CRL extension identifiers under arc 2.5.29, listed out of numeric
        /// order.
        /// </summary>
        public static class ce
        {
            public const string value = "2.5.29";

            public const string authorityKeyIdentifier = "2.5.29.35";
            public const string subjectKeyIdentifier = "2.5.29.14";
            public const string keyUsage = "2.5.29.15";
            public const string privateKeyUsagePeriod = "2.5.29.16";

            public const string cRLNumber = "2.5.29.20";
            /// <summary>
            /// reasonCode here and cRLReason below hold the same string. A C# switch over these
            /// constants therefore cannot use both as case labels, because the compiler rejects
            /// duplicate case values.
            /// </summary>
            public const string reasonCode = "2.5.29.21";
            public const string policyMappings = "2.5.29.33";
            public const string subjectAlternativeName = "2.5.29.17";
            public const string issuerAlternativeName = "2.5.29.18";

            public const string cRLReason = "2.5.29.21";
            public const string subjectDirectoryAttributes = "2.5.29.9";
            public const string basicConstraints = "2.5.29.19";
            public const string nameConstraints = "2.5.29.30";
            public const string policyConstraints = "2.5.29.36";
            public const string extendedKeyUsage = "2.5.29.37";
            public const string crlDistributionPoints = "2.5.29.31";
            public const string inhibitAnyPolicy = "2.5.29.54";
            public const string freshestCRL = "2.5.29.46";

            /// <summary>
            /// Here value is itself the certificate-policies extension identifier, not only an arc.
            /// anyPolicy adds a final .0 to it.
            /// </summary>
            public static class certificatePolicies
            {
                public const string value = "2.5.29.32";

                public const string anyPolicy = "2.5.29.32.0";
            }
        }

        /// <summary>
        /// Hash algorithm identifiers from four arcs: OIW for SHA-1, NIST for the SHA-2 family, RSA
        /// for MD2 and MD5, and TeleTrusT for RIPEMD-160. Some names end in Oid and some do not.
        /// </summary>
        public static class digestAlgorithms
        {
            public const string Sha1HashAlgorithmOid = "1.3.14.3.2.26";
            public const string Sha256HashAlgorithm = "2.16.840.1.101.3.4.2.1";
            public const string Sha384HashAlgorithm = "2.16.840.1.101.3.4.2.2";
            public const string Sha512HashAlgorithm = "2.16.840.1.101.3.4.2.3";
            /// <summary>
            /// SHA-224 is .4 under the NIST hash arc, after SHA-512 at .3, so arc numbers do not
            /// follow digest length.
            /// </summary>
            public const string Sha224HashAlgorithm = "2.16.840.1.101.3.4.2.4";
            public const string Md5AlgorithmOid = "1.2.840.113549.2.5";
            public const string Md2AlgorithmOid = "1.2.840.113549.2.2";
            public const string Ripemd160HashAlgorithmOid = "1.3.36.3.2.1";
        }

        /// <summary>
        /// Three nested classes (icao, mrtd, security) lead to a single leaf, ldsSecurityObject.
        /// </summary>
        public static class icao
        {
            public const string value = "1.3.27";

            public static class mrtd
            {
                public const string value = "1.3.27.1";

                public static class security
                {
                    public const string value = "1.3.27.1.1";

                    public const string ldsSecurityObject = "1.3.27.1.1.1";
                }
            }
        }

        /// <summary>
        /// PKCS #1 identifiers under 1.2.840.113549.1.1. The .1 entry is the bare RSA key; .2 to .5
        /// and .11 to .14 pair a digest with RSA signing; .6 to .10 cover the OAEP and PSS schemes
        /// and their parameters.
        /// </summary>
        public static class pkcs1
        {
            public const string value = "1.2.840.113549.1.1";

            public const string RsaEncryption = "1.2.840.113549.1.1.1";
            public const string Md2WithRsaEncryption = "1.2.840.113549.1.1.2";
            public const string Md4WithRsaEncryption = "1.2.840.113549.1.1.3";
            public const string Md5WithRsaEncryption = "1.2.840.113549.1.1.4";
            public const string Sha1WithRSAEncryption = "1.2.840.113549.1.1.5";
            public const string RsaOaepEncryptionSet = "1.2.840.113549.1.1.6";
            public const string RsaEsOaep = "1.2.840.113549.1.1.7";
            public const string Mgf1 = "1.2.840.113549.1.1.8";
            public const string PSpecified = "1.2.840.113549.1.1.9";
            /// <summary>
            /// RsaSsaPss is the only PSS identifier here, because PSS carries its digest in the
            /// algorithm parameters. The RSAPSSwith* members of SignatureAlgorithmType therefore
            /// cannot be told apart by this string alone.
            /// </summary>
            public const string RsaSsaPss = "1.2.840.113549.1.1.10";
            public const string Sha256WithRSAEncryption = "1.2.840.113549.1.1.11";
            public const string Sha384WithRSAEncryption = "1.2.840.113549.1.1.12";
            public const string Sha512WithRSAEncryption = "1.2.840.113549.1.1.13";
            public const string Sha224WithRSAEncryption = "1.2.840.113549.1.1.14";

            /// <summary>
            /// pkcs9 is nested inside pkcs1 only for grouping. Its strings start with
            /// 1.2.840.113549.1.9, a sibling arc of PKCS #1 rather than a child.
            /// </summary>
            public static class pkcs9
            {
                public const string value = "1.2.840.113549.1.9";

                public const string emailAddress = "1.2.840.113549.1.9.1";
                public const string unstructuredName = "1.2.840.113549.1.9.2";
                public const string contentType = "1.2.840.113549.1.9.3";
                public const string messageDigest = "1.2.840.113549.1.9.4";
                public const string signingTime = "1.2.840.113549.1.9.5";
                public const string countersignature = "1.2.840.113549.1.9.6";
                public const string extensionRequest = "1.2.840.113549.1.9.14";

                public static class SMime
                {
                    public const string value = "1.2.840.113549.1.9.16";

                    /// <summary>
                    /// S/MIME attribute identifiers under .9.16.2, used as signed and unsigned
                    /// attributes of CMS and CAdES signatures. They cover the signing certificate,
                    /// time-stamp tokens, signature policy, and certificate and revocation
                    /// references and values.
                    /// </summary>
                    public static class Aa
                    {
                        public const string value = "1.2.840.113549.1.9.16.2";

                        public const string contentHint = "1.2.840.113549.1.9.16.2.4";
                        public const string contentIdentifier = "1.2.840.113549.1.9.16.2.7";
                        public const string contentReference = "1.2.840.113549.1.9.16.2.10";
                        /// <summary>
                        /// signingCertificate (.12) and signingCertificateV2 (.47) both identify
                        /// the signer's certificate. The V2 form allows a hash algorithm other than
                        /// SHA-1.
                        /// </summary>
                        public const string signingCertificate = "1.2.840.113549.1.9.16.2.12";
                        public const string timeStampToken = "1.2.840.113549.1.9.16.2.14";
                        public const string sigPolicyId = "1.2.840.113549.1.9.16.2.15";
                        public const string commitmentType = "1.2.840.113549.1.9.16.2.16";
                        public const string signerLocation = "1.2.840.113549.1.9.16.2.17";
                        public const string signerAttr = "1.2.840.113549.1.9.16.2.18";
                        public const string otherSigCert = "1.2.840.113549.1.9.16.2.19";
                        public const string contentTimestamp = "1.2.840.113549.1.9.16.2.20";
                        /// <summary>
                        /// certificateRefs and revocationRefs are the
                        /// complete-certificate-references and complete-revocation-refs attributes
                        /// that RevocationStoreLevel governs. certValues and revocationValues carry
                        /// the certificates and revocation data themselves.
                        /// </summary>
                        public const string certificateRefs = "1.2.840.113549.1.9.16.2.21";
                        public const string revocationRefs = "1.2.840.113549.1.9.16.2.22";
                        public const string certValues = "1.2.840.113549.1.9.16.2.23";
                        public const string revocationValues = "1.2.840.113549.1.9.16.2.24";
                        public const string escTimeStamp = "1.2.840.113549.1.9.16.2.25";
                        public const string certCRLTimestamp = "1.2.840.113549.1.9.16.2.26";
                        /// <summary>
                        /// archiveTimestamp (.27) and archiveTimestampV2 (.48) are distinct
                        /// strings, so a match on one never matches the other.
                        /// </summary>
                        public const string archiveTimestamp = "1.2.840.113549.1.9.16.2.27";
                        public const string attrCertificateRefs = "1.2.840.113549.1.9.16.2.44";
                        public const string attrRevocationRefs = "1.2.840.113549.1.9.16.2.45";
                        public const string signingCertificateV2 = "1.2.840.113549.1.9.16.2.47";
                        public const string archiveTimestampV2 = "1.2.840.113549.1.9.16.2.48";
                    }

                    /// <summary>
                    /// Signature policy qualifier identifiers: ets_uri for a policy location and
                    /// ets_unotice for a user notice.
                    /// </summary>
                    public static class Spq
                    {
                        public const string value = "1.2.840.113549.1.9.16.5";

                        public const string ets_uri = "1.2.840.113549.1.9.16.5.1";
                        public const string ets_unotice = "1.2.840.113549.1.9.16.5.2";
                    }
                }
            }
        }

        /// <summary>
        /// PKCS #7 / CMS content types under 1.2.840.113549.1.7, numbered .1 through .8.
        /// </summary>
        public static class pkcs7
        {
            public const string value = "1.2.840.113549.1.7";

            public const string data = "1.2.840.113549.1.7.1";
            public const string signedData = "1.2.840.113549.1.7.2";
            public const string envelopedData = "1.2.840.113549.1.7.3";
            public const string signedAndEnvelopedData = "1.2.840.113549.1.7.4";
            public const string digestedData = "1.2.840.113549.1.7.5";
            public const string encryptedData = "1.2.840.113549.1.7.6";
            public const string dataWithAttributes = "1.2.840.113549.1.7.7";
            public const string encryptedPrivateKeyInfo = "1.2.840.113549.1.7.8";
        }

        /// <summary>
        /// The id_* constants below repeat pkcs7.data, signedData, envelopedData, digestedData and
        /// encryptedData string for string, so both sets of names compare equal. pkix.value is not
        /// their prefix.
        /// </summary>
        public static class pkix
        {
            public const string value = "1.3.6.1.5.5.7";

            public const string id_data = "1.2.840.113549.1.7.1";
            public const string id_signedData = "1.2.840.113549.1.7.2";
            public const string id_envelopedData = "1.2.840.113549.1.7.3";
            public const string id_digestedData = "1.2.840.113549.1.7.5";
            public const string id_encryptedData = "1.2.840.113549.1.7.6";

            /// <summary>
            /// Access method identifiers used in Authority Information Access entries: ocsp,
            /// caIssuers and timestamping.
            /// </summary>
            public static class ad
            {
                public const string value = "1.3.6.1.5.5.7.48";

                public const string ocsp = "1.3.6.1.5.5.7.48.1";
                public const string caIssuers = "1.3.6.1.5.5.7.48.2";
                public const string timestamping = "1.3.6.1.5.5.7.48.3";
            }

            /// <summary>
            /// Although this class sits under pkix, its content types belong to the S/MIME arc
            /// 1.2.840.113549.1.9.16.1. TSTInfo (.4) is the content type of a time-stamp token's
            /// payload.
            /// </summary>
            public static class ct
            {
                public const string value = "1.2.840.113549.1.9.16.1";

                public const string contentInfo = "1.2.840.113549.1.9.16.1.6";
                public const string authData = "1.2.840.113549.1.9.16.1.2";
                public const string TSTInfo = "1.2.840.113549.1.9.16.1.4";
            }

            /// <summary>
            /// Extended key usage purposes under 1.3.6.1.5.5.7.3, the values that appear in the
            /// ce.extendedKeyUsage extension.
            /// </summary>
            public static class kp
            {
                public const string value = "1.3.6.1.5.5.7.3";

                public const string serverAuth = "1.3.6.1.5.5.7.3.1";
                public const string clientAuth = "1.3.6.1.5.5.7.3.2";
                public const string codeSigning = "1.3.6.1.5.5.7.3.3";
                public const string emailProtection = "1.3.6.1.5.5.7.3.4";
                /// <summary>
                /// timeStamping (.8) marks certificates of time-stamp authorities, and OCSPSigning
                /// (.9) marks delegated OCSP responders.
                /// </summary>
                public const string timeStamping = "1.3.6.1.5.5.7.3.8";
                public const string OCSPSigning = "1.3.6.1.5.5.7.3.9";
            }

            /// <summary>
            /// Its value equals ad.ocsp. The OCSP access method arc also roots the OCSP response
            /// type and extension identifiers below it.
            /// </summary>
            public static class oscp
            {
                public const string value = "1.3.6.1.5.5.7.48.1";

                /// <summary>
                /// basic (.1) is the response type of a basic OCSP response. nonce, crl, response,
                /// nocheck, archiveCutoff and serviceLocator are OCSP extension identifiers.
                /// </summary>
                public const string basic = "1.3.6.1.5.5.7.48.1.1";
                public const string nonce = "1.3.6.1.5.5.7.48.1.2";
                public const string crl = "1.3.6.1.5.5.7.48.1.3";
                public const string response = "1.3.6.1.5.5.7.48.1.4";
                public const string nocheck = "1.3.6.1.5.5.7.48.1.5";
                public const string archiveCutoff = "1.3.6.1.5.5.7.48.1.6";
                public const string serviceLocator = "1.3.6.1.5.5.7.48.1.7";
            }

            /// <summary>
            /// Personal data attribute identifiers under 1.3.6.1.5.5.7.9, carried in the
            /// ce.subjectDirectoryAttributes extension.
            /// </summary>
            public static class pda
            {
                public const string value = "1.3.6.1.5.5.7.9";

                public const string dateOfBirth = "1.3.6.1.5.5.7.9.1";
                public const string placeOfBirth = "1.3.6.1.5.5.7.9.2";
                public const string Gender = "1.3.6.1.5.5.7.9.3";
                public const string CountryOfCitizenship = "1.3.6.1.5.5.7.9.4";
                public const string CountryOfResidence = "1.3.6.1.5.5.7.9.5";
            }

            /// <summary>
            /// PKIX certificate extension identifiers under 1.3.6.1.5.5.7.1.
            /// authorityInformationAccess holds entries whose access methods are listed in ad.
            /// </summary>
            public static class pe
            {
                public const string value = "1.3.6.1.5.5.7.1";

                public const string authorityInformationAccess = "1.3.6.1.5.5.7.1.1";
                /// <summary>
                /// The qcStatements extension holds statements whose identifiers are listed in qcs.
                /// </summary>
                public const string qcStatements = "1.3.6.1.5.5.7.1.3";
                public const string subjectInformationAccess = "1.3.6.1.5.5.7.1.11";
            }

            /// <summary>
            /// Policy qualifier identifiers found inside ce.certificatePolicies entries: a CPS
            /// pointer (cps) or a user notice (unotice).
            /// </summary>
            public static class qt
            {
                public const string value = "1.3.6.1.5.5.7.2";

                public const string cps = "1.3.6.1.5.5.7.2.1";
                public const string unotice = "1.3.6.1.5.5.7.2.2";
            }
        }

        /// <summary>
        /// ETSI qualified-certificate statement identifiers under 0.4.0.1862.1, found inside the
        /// pe.qcStatements extension.
        /// </summary>
        public static class qcs
        {
            public const string value = "0.4.0.1862.1";

            public const string QcCompliance = "0.4.0.1862.1.1";
            public const string QcLimitValue = "0.4.0.1862.1.2";
            public const string QcRetentionPeriod = "0.4.0.1862.1.3";
            public const string QcSSCD = "0.4.0.1862.1.4";
        }

        /// <summary>
        /// DSA identifiers under 1.2.840.10040.4: dsa at .1 and dsaWithSha1 at .3.
        /// </summary>
        public static class x9algorithm
        {
            public const string value = "1.2.840.10040.4";

            public const string dsa = "1.2.840.10040.4.1";
            public const string dsaWithSha1 = "1.2.840.10040.4.3";

            /// <summary>
            /// The SHA-2 DSA identifiers live under the NIST arc 2.16.840.1.101.3.4.3, not under
            /// x9algorithm.value, so a prefix test on that value misses them.
            /// </summary>
            public static class dsaWithSha2
            {
                /// <summary>
                /// Private, like its ECDSA counterpart; its string equals dsaWithSha1.
                /// </summary>
                const string value = "1.2.840.10040.4.3";

                public const string dsaWithSha224 = "2.16.840.1.101.3.4.3.1";
                public const string dsaWithSha256 = "2.16.840.1.101.3.4.3.2";
            }
        }
        #endregion
    }
}
