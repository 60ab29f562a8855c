using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using BcAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using BcAttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;

namespace Security.Tests
{
    /// <summary>
    /// A test PKI made at run time with BouncyCastle: keys, a root CA, an intermediate CA,
    /// end-entity certificates, CRLs, OCSP responses, CMS SignedData with CAdES attributes and
    /// RFC 3161 time-stamp tokens. Other helpers add pieces in further partial files.
    /// </summary>
    public static partial class TestPki
    {
        /// <summary>
        /// One shared generator feeds every key, serial, nonce and signature in the tests.
        /// </summary>
        public static readonly SecureRandom Random = new SecureRandom();

        /// <summary>
        /// This is the NIST id-sha256 digest OID.
        /// </summary>
        public const string Sha256Oid = "2.16.840.1.101.3.4.2.1";

        // ---- keys ----

        public static AsymmetricCipherKeyPair RsaKeys(int bits = 2048)
        {
            var g = new RsaKeyPairGenerator();
            // The public exponent is 65537 and 80 is the prime-test certainty. The bits argument
            // defaults to 2048.
            g.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), Random, bits, 80));
            return g.GenerateKeyPair();
        }

        /// <summary>EC key on a named curve (e.g. "P-256", "P-384", "secp256k1").</summary>
        public static AsymmetricCipherKeyPair EcKeys(string curve = "P-256")
        {
            var g = new ECKeyPairGenerator();
            // The name must be one the X9 named-curve table knows.
            g.Init(new ECKeyGenerationParameters(Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(curve), Random));
            return g.GenerateKeyPair();
        }

        /// <summary>
        /// DSA domain parameters (1024-bit p) are made once, on first use, because generating them
        /// is slow. Every DSA key shares them.
        /// </summary>
        private static readonly Lazy<DsaParameters> dsaParameters = new(() =>
        {
            var pg = new DsaParametersGenerator();
            pg.Init(1024, 80, Random);
            return pg.GenerateParameters();
        });

        public static AsymmetricCipherKeyPair DsaKeys()
        {
            var g = new DsaKeyPairGenerator();
            g.Init(new DsaKeyGenerationParameters(Random, dsaParameters.Value));
            return g.GenerateKeyPair();
        }

        /// <summary>SHA-256 signature algorithm name for the key's type.</summary>
        public static string SignatureAlgorithmFor(AsymmetricKeyParameter key)
        {
            // Checked in order; any other key type, RSA included, gets SHA256WithRSA.
            if (key is ECKeyParameters) return "SHA256WithECDSA";
            if (key is DsaKeyParameters) return "SHA256WithDSA";
            return "SHA256WithRSA";
        }

        // ---- certificates ----

        private static readonly Lazy<TestCert> root = new(() => CreateCertificate("CN=Test Root CA,O=Security Tests,C=TR", null, null,
            new CertOptions { IsCa = true, KeyUsage = X509KeyUsage.KeyCertSign | X509KeyUsage.CrlSign }));
        /// <summary>
        /// Each Lazy builds its issuer on first use, so touching Intermediate also creates Root.
        /// </summary>
        private static readonly Lazy<TestCert> intermediate = new(() => CreateCertificate("CN=Test Intermediate CA,O=Security Tests,C=TR", Root, null,
            new CertOptions { IsCa = true, PathLength = 0, KeyUsage = X509KeyUsage.KeyCertSign | X509KeyUsage.CrlSign }));
        /// <summary>
        /// RFC 3161 requires a TSA certificate to have a critical EKU holding only timeStamping.
        /// </summary>
        private static readonly Lazy<TestCert> tsa = new(() => CreateCertificate("CN=Test TSA,O=Security Tests,C=TR", Intermediate, null,
            new CertOptions { KeyUsage = X509KeyUsage.DigitalSignature, ExtendedKeyUsages = new[] { KeyPurposeID.id_kp_timeStamping }, ExtendedKeyUsageCritical = true }));
        /// <summary>
        /// The ocsp-nocheck extension (value NULL) tells relying parties not to check this
        /// responder's own revocation.
        /// </summary>
        private static readonly Lazy<TestCert> ocspResponder = new(() => CreateCertificate("CN=Test OCSP Responder,O=Security Tests,C=TR", Intermediate, null,
            new CertOptions { KeyUsage = X509KeyUsage.DigitalSignature, ExtendedKeyUsages = new[] { KeyPurposeID.id_kp_OCSPSigning },
                Extensions = { (Org.BouncyCastle.Asn1.Ocsp.OcspObjectIdentifiers.PkixOcspNocheck.Id, false, DerNull.Instance) } }));

        /// <summary>Self-signed root CA (RSA 2048), made once per test run.</summary>
        public static TestCert Root => root.Value;
        /// <summary>CA issued by Root (path length 0).</summary>
        public static TestCert Intermediate => intermediate.Value;
        /// <summary>Time-stamping certificate (critical EKU timeStamping) issued by Intermediate.</summary>
        public static TestCert Tsa => tsa.Value;
        /// <summary>OCSP signing certificate (EKU OCSPSigning, ocsp-nocheck) issued by Intermediate.</summary>
        public static TestCert OcspResponder => ocspResponder.Value;

        /// <summary>End-entity signing certificate issued by Intermediate with key usage
        /// digitalSignature and nonRepudiation, plus what the options add.</summary>
        public static TestCert CreateSigner(string subjectDn = "CN=Test Signer,SERIALNUMBER=12345678901,O=Security Tests,C=TR",
            AsymmetricCipherKeyPair keys = null, CertOptions options = null)
        {
            // The caller's options object is changed: a null KeyUsage on it gets filled in.
            options ??= new CertOptions();
            options.KeyUsage ??= X509KeyUsage.DigitalSignature | X509KeyUsage.NonRepudiation;
            return CreateCertificate(subjectDn, Intermediate, keys, options);
        }

        /// <summary>
        /// Issues a certificate; issuer null makes it self-signed; keys null makes a fresh RSA 2048 pair.
        /// Subject and authority key identifiers are always added.
        /// </summary>
        public static TestCert CreateCertificate(string subjectDn, TestCert issuer, AsymmetricCipherKeyPair keys = null, CertOptions options = null)
        {
            options ??= new CertOptions();
            keys ??= RsaKeys();
            var subject = new X509Name(subjectDn);
            // A self-signed certificate is signed with its new key; otherwise the issuer's key
            // signs.
            var signingKey = issuer?.PrivateKey ?? keys.Private;
            var now = DateTime.UtcNow;

            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(options.Serial ?? NewSerial());
            g.SetIssuerDN(issuer?.Certificate.SubjectDN ?? subject);
            g.SetSubjectDN(subject);
            // NotBefore defaults to one day back, so small clock skew does not make new
            // certificates not yet valid.
            g.SetNotBefore(options.NotBefore ?? now.AddDays(-1));
            // By default, CAs are valid for 10 years and other certificates for 2.
            g.SetNotAfter(options.NotAfter ?? now.AddYears(options.IsCa ? 10 : 2));
            g.SetPublicKey(keys.Public);

            g.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                X509ExtensionUtilities.CreateSubjectKeyIdentifier(keys.Public));
            // For a self-signed certificate, AKI and SKI come from the same key and therefore
            // match.
            g.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                X509ExtensionUtilities.CreateAuthorityKeyIdentifier(issuer?.Keys.Public ?? keys.Public));
            // PathLength is used only when IsCa is set. The int constructor sets cA true with that
            // limit; otherwise there is no limit.
            if (options.IsCa)
                g.AddExtension(X509Extensions.BasicConstraints, true,
                    options.PathLength.HasValue ? new BasicConstraints(options.PathLength.Value) : new BasicConstraints(true));
            if (options.KeyUsage.HasValue)
                g.AddExtension(X509Extensions.KeyUsage, true, new X509KeyUsage(options.KeyUsage.Value));
            if (options.ExtendedKeyUsages != null)
                g.AddExtension(X509Extensions.ExtendedKeyUsage, options.ExtendedKeyUsageCritical, new ExtendedKeyUsage(options.ExtendedKeyUsages));
            if (options.CrlUrl != null)
                g.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[]
                {
                    new DistributionPoint(new DistributionPointName(new GeneralNames(
                        new GeneralName(GeneralName.UniformResourceIdentifier, options.CrlUrl))), null, null)
                }));
            var access = new List<AccessDescription>();
            if (options.OcspUrl != null)
                access.Add(new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, options.OcspUrl)));
            if (options.CaIssuersUrl != null)
                access.Add(new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, options.CaIssuersUrl)));
            // AIA is added only when at least one URL was given.
            if (access.Count > 0)
                g.AddExtension(X509Extensions.AuthorityInfoAccess, false, new DerSequence(access.ToArray()));
            if (options.PolicyOids != null)
                g.AddExtension(X509Extensions.CertificatePolicies, false, new CertificatePolicies(
                    Array.ConvertAll(options.PolicyOids, o => new PolicyInformation(new DerObjectIdentifier(o)))));
            if (options.Email != null)
                g.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.Rfc822Name, options.Email)));
            if (options.QcStatements != null)
                g.AddExtension(X509Extensions.QCStatements, false, new DerSequence(options.QcStatements));
            foreach (var (oid, critical, value) in options.Extensions)
                g.AddExtension(new DerObjectIdentifier(oid), critical, value);
            // Customize runs last, so it can change anything set above before signing.
            options.Customize?.Invoke(g);

            // The algorithm follows the signing key, which is the issuer's key rather than the
            // subject's.
            var cert = g.Generate(new Asn1SignatureFactory(options.SignatureAlgorithm ?? SignatureAlgorithmFor(signingKey), signingKey, Random));
            return new TestCert { Certificate = cert, Keys = keys };
        }

        /// <summary>ETSI QcLimitValue statement (amount × 10^exponent in the currency).</summary>
        public static QCStatement QcLimit(string currency, int amount, int exponent)
            => new QCStatement(EtsiQCObjectIdentifiers.IdEtsiQcsLimitValue,
                new MonetaryValue(new Iso4217CurrencyCode(currency), amount, exponent));

        /// <summary>ETSI QcCompliance statement.</summary>
        public static QCStatement QcCompliance()
            => new QCStatement(EtsiQCObjectIdentifiers.IdEtsiQcsQcCompliance);

        /// <summary>
        /// 63 random bits plus one gives a range of 1 to 2^63. The serial is never zero and stays
        /// within the 20-octet limit.
        /// </summary>
        public static BigInteger NewSerial() => new BigInteger(63, Random).Add(BigInteger.One);

        // ---- CRL, OCSP, PKCS#10 ----

        /// <summary>CRL signed by issuer, with the given serials revoked (reason keyCompromise), a CRL number and the AKI.</summary>
        public static X509Crl CreateCrl(TestCert issuer, IEnumerable<BigInteger> revokedSerials = null, int crlNumber = 1,
            DateTime? thisUpdate = null, DateTime? nextUpdate = null, int reason = CrlReason.KeyCompromise)
        {
            // thisUpdate defaults to five minutes back, allowing for clock differences.
            var now = thisUpdate ?? DateTime.UtcNow.AddMinutes(-5);
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(issuer.Certificate.SubjectDN);
            g.SetThisUpdate(now);
            // nextUpdate defaults to seven days after thisUpdate.
            g.SetNextUpdate(nextUpdate ?? now.AddDays(7));
            foreach (var serial in revokedSerials ?? Array.Empty<BigInteger>())
                g.AddCrlEntry(serial, now.AddHours(-1), reason);
            g.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                X509ExtensionUtilities.CreateAuthorityKeyIdentifier(issuer.Keys.Public));
            g.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(crlNumber)));
            return g.Generate(new Asn1SignatureFactory(SignatureAlgorithmFor(issuer.PrivateKey), issuer.PrivateKey, Random));
        }

        /// <summary>
        /// Successful OCSP response (BasicOCSPResp) for cert issued by issuerCert, signed by responder
        /// (default OcspResponder, its certificate included). status null = good; else
        /// new RevokedStatus(date, reason) or new UnknownStatus().
        /// </summary>
        public static OcspResp CreateOcspResponse(X509Certificate cert, X509Certificate issuerCert, CertificateStatus status = null,
            TestCert responder = null, DateTime? producedAt = null, byte[] nonce = null)
        {
            responder ??= OcspResponder;
            var now = producedAt ?? DateTime.UtcNow;
            // The responder is named by subject DN (byName), not by key hash.
            var g = new BasicOcspRespGenerator(new RespID(responder.Certificate.SubjectDN));
            // The CertID uses SHA-1 for the issuer name and key hashes.
            var id = new CertificateID(CertificateID.DigestSha1, issuerCert, cert.SerialNumber);
            // thisUpdate is one minute before producedAt and nextUpdate one day after. A null
            // status encodes good.
            g.AddResponse(id, status, now.AddMinutes(-1), now.AddDays(1), null);
            // The extension value is an OCTET STRING wrapping the DER OCTET STRING of the nonce.
            if (nonce != null)
                g.SetResponseExtensions(new X509Extensions(new Dictionary<DerObjectIdentifier, X509Extension>
                {
                    { Org.BouncyCastle.Asn1.Ocsp.OcspObjectIdentifiers.PkixOcspNonce, new X509Extension(false, new DerOctetString(new DerOctetString(nonce))) }
                }));
            var basic = g.Generate(new Asn1SignatureFactory(SignatureAlgorithmFor(responder.PrivateKey), responder.PrivateKey, Random),
                new[] { responder.Certificate }, now);
            // The outer response status is always successful; this helper produces no error
            // statuses.
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic);
        }

        public static Pkcs10CertificationRequest CreatePkcs10(string subjectDn, AsymmetricCipherKeyPair keys = null)
        {
            keys ??= RsaKeys();
            // Null attributes mean the request carries no extension request.
            return new Pkcs10CertificationRequest(new Asn1SignatureFactory(SignatureAlgorithmFor(keys.Private), keys.Private, Random),
                new X509Name(subjectDn), keys.Public, null);
        }

        // ---- CMS / CAdES ----

        /// <summary>
        /// DER ContentInfo holding a CMS SignedData over content, signed by signer (SHA-256) with
        /// the CAdES-BES signed attributes contentType, messageDigest, signingTime and
        /// signingCertificateV2. The signer's chain (signer, Intermediate, Root) is included.
        /// </summary>
        public static byte[] CreateCadesSignedData(byte[] content, TestCert signer = null, bool detached = false,
            DateTime? signingTime = null, IEnumerable<X509Crl> crls = null, IEnumerable<BcAttribute> extraSignedAttributes = null)
        {
            signer ??= CreateSigner();
            // The default table generator adds contentType and messageDigest. signingTime is given
            // here, so it is kept as passed.
            var attrs = new Asn1EncodableVector
            {
                new BcAttribute(Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime, new DerSet(new Time(signingTime ?? DateTime.UtcNow))),
                SigningCertificateV2Attribute(signer.Certificate)
            };
            foreach (var a in extraSignedAttributes ?? Array.Empty<BcAttribute>())
                attrs.Add(a);

            var g = new CmsSignedDataGenerator();
            g.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder()
                .WithSignedAttributeGenerator(new DefaultSignedAttributeTableGenerator(new BcAttributeTable(attrs)))
                .Build(new Asn1SignatureFactory(SignatureAlgorithmFor(signer.PrivateKey), signer.PrivateKey, Random), signer.Certificate));
            // The chain added is always signer, Intermediate and Root, whoever actually issued
            // signer.
            g.AddCertificates(CollectionUtilities.CreateStore(new List<X509Certificate> { signer.Certificate, Intermediate.Certificate, Root.Certificate }));
            if (crls != null)
                g.AddCrls(CollectionUtilities.CreateStore(new List<X509Crl>(crls)));
            // Detached leaves eContent absent, so a verifier must supply the content itself.
            return g.Generate(new CmsProcessableByteArray(content), !detached).GetEncoded(Asn1Encodable.Der);
        }

        /// <summary>id-aa-signingCertificateV2 attribute: SHA-256 of the certificate with its issuer and serial.</summary>
        public static BcAttribute SigningCertificateV2Attribute(X509Certificate cert)
        {
            // The hash covers the whole DER certificate.
            var hash = DigestUtilities.CalculateDigest("SHA-256", cert.GetEncoded());
            // The issuer DN becomes a directoryName GeneralName, paired with the serial number.
            var issuerSerial = new IssuerSerial(new GeneralNames(new GeneralName(cert.IssuerDN)), new DerInteger(cert.SerialNumber));
            var id = new EssCertIDv2(new AlgorithmIdentifier(NistObjectIdentifiers.IdSha256), hash, issuerSerial);
            return new BcAttribute(PkcsObjectIdentifiers.IdAASigningCertificateV2, new DerSet(new SigningCertificateV2(new[] { id })));
        }

        // ---- RFC 3161 ----

        /// <summary>
        /// Time-stamp request for the SHA-256 digest of data (certReq true, with a nonce).
        /// </summary>
        public static TimeStampRequest CreateTimeStampRequest(byte[] data, BigInteger nonce = null)
        {
            var g = new TimeStampRequestGenerator();
            g.SetCertReq(true);
            // The nonce defaults to 42, so default requests for the same data are identical.
            return g.Generate(TspAlgorithms.Sha256, DigestUtilities.CalculateDigest("SHA-256", data), nonce ?? BigInteger.ValueOf(42));
        }

        private static TimeStampTokenGenerator tokenGenerator(TestCert tsaCert)
        {
            // The fourth argument is the TSA policy OID written into every token.
            var g = new TimeStampTokenGenerator(tsaCert.PrivateKey, tsaCert.Certificate, TspAlgorithms.Sha256, "1.2.3.4.1");
            // Each TSTInfo carries millisecond resolution and an accuracy of 500 ms.
            g.Resolution = Resolution.R_MILLISECONDS;
            g.SetAccuracyMillis(500);
            // Only the TSA certificate is embedded, not its chain.
            g.SetCertificates(CollectionUtilities.CreateStore(new List<X509Certificate> { tsaCert.Certificate }));
            return g;
        }

        /// <summary>
        /// Time-stamp token over the request, signed by tsa (default Tsa). genTime keeps milliseconds,
        /// so TSTInfo carries a fractional-second GeneralizedTime (e.g. 20260102030405.123Z).
        /// GetEncoded() of the result is the token's ContentInfo.
        /// </summary>
        public static TimeStampToken CreateTimeStampToken(TimeStampRequest request, DateTime? genTime = null, TestCert tsaCert = null)
            => tokenGenerator(tsaCert ?? Tsa).Generate(request, NewSerial(), genTime ?? DateTime.UtcNow);

        /// <summary>DER TimeStampResp (status granted) answering the DER request (002 reads definite lengths only).</summary>
        public static byte[] CreateTimeStampResponse(byte[] requestDer, DateTime? genTime = null, TestCert tsaCert = null)
        {
            // Allowed accepts any supported digest in the request, not only SHA-256.
            var g = new TimeStampResponseGenerator(tokenGenerator(tsaCert ?? Tsa), TspAlgorithms.Allowed);
            // Every response gets a fresh random serial from NewSerial.
            return g.Generate(new TimeStampRequest(requestDer), NewSerial(), genTime ?? DateTime.UtcNow).GetEncoded(Asn1Encodable.Der);
        }

        /// <summary>DER encoding of a token (its ContentInfo).</summary>
        public static byte[] Der(TimeStampToken token) => token.ToCmsSignedData().GetEncoded(Asn1Encodable.Der);
    }
}
