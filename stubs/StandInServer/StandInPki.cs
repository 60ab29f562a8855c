// Stand-in for the certificate authority behind the hosts the library calls: the CA certificates and
// keys, the revocation list, the TSA and OCSP responder credentials and the TSA account data that the
// stand-in server (StandInServer) signs its answers with. Tests may fill one from their own PKI;
// Create() makes a small one (root -> CA -> signer, revoked signer, TSA, OCSP responder; root -> root's OCSP responder).
using System.Collections.Concurrent;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace StandIn
{
    public class StandInPki
    {
        /// <summary>The RFC 3161 policy the TSA stamps under when the request names none (the one Kamusm v1 asks for).</summary>
        public const string DefaultTsaPolicy = "2.16.792.1.2.1.1.5.7.3.1";
        /// <summary>Qualified-certificate statements and policy put in end-entity certificates (as a qualified certificate carries them:
        /// QC statements ETSI compliance + TK with the law text; the policy with a CPS URI and a user notice whose explicit text is the law text).</summary>
        public const string EtsiQcCompliance = "0.4.0.1862.1.1";
        public const string TkQcStatement = "2.16.792.1.61.0.1.5070.1.1";
        public const string TkCertificatePolicy = "2.16.792.1.2.1.1.5.7.1.9";
        public const string LawText = "Bu sertifika, 5070 sayılı Elektronik İmza Kanununa göre nitelikli elektronik sertifikadır.";

        private static readonly SecureRandom random = new SecureRandom();
        private readonly ConcurrentDictionary<string, RevokedEntry> revoked = new ConcurrentDictionary<string, RevokedEntry>();
        private int revocationVersion;

        /// <summary>Base URL the certificates point at (CRL DP, OCSP, caIssuers), e.g. http://127.0.0.1:PORT.</summary>
        public string BaseUrl { get; set; }
        /// <summary>CAs in order root first. Each one's CRL is served at /crl/NAME.crl.</summary>
        public List<StandInCredential> Authorities { get; } = new List<StandInCredential>();
        /// <summary>End-entity credentials (signers); only kept for the caller.</summary>
        public List<StandInCredential> EndEntities { get; } = new List<StandInCredential>();
        public StandInCredential Tsa { get; set; }
        /// <summary>Delegated OCSP responder of the issuing CA ("ca").</summary>
        public StandInCredential OcspResponder { get; set; }
        /// <summary>Delegated OCSP responders of the other CAs (e.g. the root's); a CA with none signs its answers itself.</summary>
        public List<StandInCredential> OcspResponders { get; } = new List<StandInCredential>();
        public string TsaPolicy { get; set; } = DefaultTsaPolicy;
        /// <summary>Generic TSA account (Basic authorisation or t_username/t_password headers); null user = no check.</summary>
        public string TsaUser { get; set; }
        public string TsaPassword { get; set; }
        /// <summary>KamuSM account: the customer number and password the Identity header must be made with.</summary>
        public int KamusmCustomerNo { get; set; }
        public string KamusmPassword { get; set; }
        /// <summary>How long a published CRL is served before a new one (next CRL number) is issued.</summary>
        public TimeSpan CrlPeriod { get; set; } = TimeSpan.FromMinutes(10);
        public TimeSpan CrlValidity { get; set; } = TimeSpan.FromDays(7);

        public int RevocationVersion { get { return revocationVersion; } }

        public class RevokedEntry
        {
            public BigInteger Serial;
            public DateTime RevocationTime;
            public int Reason;
        }

        public string CrlUrl(StandInCredential ca) { return BaseUrl + "/crl/" + ca.Name + ".crl"; }
        public string CaCertUrl(StandInCredential ca) { return BaseUrl + "/ca/" + ca.Name + ".cer"; }
        public string OcspUrl { get { return BaseUrl + "/ocsp"; } }

        public StandInCredential FindAuthority(X509Name subject)
        {
            return Authorities.FirstOrDefault(a => a.Certificate.SubjectDN.Equivalent(subject, true));
        }

        public StandInCredential FindAuthority(string name)
        {
            return Authorities.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Key(X509Name issuer, BigInteger serial)
        {
            return issuer.ToString(false, X509Name.DefaultSymbols) + "|" + serial.ToString(16);
        }

        public void Revoke(X509Certificate cert, int reason)
        {
            revoked[Key(cert.IssuerDN, cert.SerialNumber)] = new RevokedEntry
            {
                Serial = cert.SerialNumber,
                RevocationTime = DateTime.UtcNow.AddMinutes(-1),
                Reason = reason
            };
            Interlocked.Increment(ref revocationVersion);
        }

        public RevokedEntry GetRevoked(X509Name issuer, BigInteger serial)
        {
            RevokedEntry e;
            return revoked.TryGetValue(Key(issuer, serial), out e) ? e : null;
        }

        public List<RevokedEntry> RevokedBy(X509Name issuer)
        {
            string prefix = issuer.ToString(false, X509Name.DefaultSymbols) + "|";
            return revoked.Where(kv => kv.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(kv => kv.Value).ToList();
        }

        // ---------------------------------------------------------------- building a PKI

        public static AsymmetricCipherKeyPair NewRsaKey(int bits = 2048)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(random, bits));
            return gen.GenerateKeyPair();
        }

        public enum Kind { Root, SubCa, EndEntity, Tsa, Ocsp }

        /// <summary>Makes the small PKI the stand-in serves: root CA, CA, TSA, OCSP responder, a signer and a revoked signer.</summary>
        public static StandInPki Create(string baseUrl)
        {
            var pki = new StandInPki
            {
                BaseUrl = baseUrl.TrimEnd('/'),
                TsaUser = "tsuser",
                TsaPassword = "tspass",
                KamusmCustomerNo = 1234,
                KamusmPassword = "kamupass"
            };
            var root = pki.Issue("root", "CN=StandIn Root CA,O=StandIn,C=TR", Kind.Root, null);
            pki.Authorities.Add(root);
            pki.OcspResponders.Add(pki.Issue("rootocsp", "CN=StandIn Root OCSP,O=StandIn,C=TR", Kind.Ocsp, root));
            var ca = pki.Issue("ca", "CN=StandIn CA,O=StandIn,C=TR", Kind.SubCa, root);
            pki.Authorities.Add(ca);
            pki.Tsa = pki.Issue("tsa", "CN=StandIn TSA,O=StandIn,C=TR", Kind.Tsa, ca);
            pki.OcspResponder = pki.Issue("ocsp", "CN=StandIn OCSP,O=StandIn,C=TR", Kind.Ocsp, ca);
            pki.EndEntities.Add(pki.Issue("signer", "CN=Test Signer,SERIALNUMBER=12345678901,O=StandIn,C=TR", Kind.EndEntity, ca, "signer@example.com"));
            var revokedSigner = pki.Issue("revoked", "CN=Revoked Signer,SERIALNUMBER=12345678902,O=StandIn,C=TR", Kind.EndEntity, ca, "revoked@example.com");
            pki.EndEntities.Add(revokedSigner);
            pki.Revoke(revokedSigner.Certificate, CrlReason.KeyCompromise);
            return pki;
        }

        /// <summary>Issues a certificate under issuer (null: self-signed) whose CRL DP, OCSP and caIssuers point at BaseUrl.</summary>
        public StandInCredential Issue(string name, string subject, Kind kind, StandInCredential issuer, string email = null,
            AsymmetricCipherKeyPair keyPair = null, DateTime? notBefore = null, DateTime? notAfter = null)
        {
            keyPair = keyPair ?? NewRsaKey();
            var subjectName = new X509Name(subject);
            var gen = new X509V3CertificateGenerator();
            byte[] serial = new byte[8];
            random.NextBytes(serial);
            gen.SetSerialNumber(new BigInteger(1, serial));
            gen.SetSubjectDN(subjectName);
            gen.SetIssuerDN(issuer == null ? subjectName : issuer.Certificate.SubjectDN);
            DateTime now = DateTime.UtcNow;
            bool isCa = kind == Kind.Root || kind == Kind.SubCa;
            gen.SetNotBefore(notBefore ?? now.AddDays(-1));
            gen.SetNotAfter(notAfter ?? now.AddYears(isCa ? 10 : 2));
            gen.SetPublicKey(keyPair.Public);

            gen.AddExtension(X509Extensions.SubjectKeyIdentifier, false, X509ExtensionUtilities.CreateSubjectKeyIdentifier(keyPair.Public));
            gen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                KeyIdOnly(issuer == null ? keyPair.Public : issuer.Certificate.GetPublicKey()));
            if (isCa)
            {
                gen.AddExtension(X509Extensions.BasicConstraints, true, kind == Kind.Root ? new BasicConstraints(true) : new BasicConstraints(0));
                gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
            }
            else
            {
                gen.AddExtension(X509Extensions.BasicConstraints, false, new BasicConstraints(false));
            }
            if (issuer != null)
            {
                var dp = new DistributionPoint(new DistributionPointName(new GeneralNames(
                    new GeneralName(GeneralName.UniformResourceIdentifier, CrlUrl(issuer)))), null, null);
                gen.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { dp }));
                gen.AddExtension(X509Extensions.AuthorityInfoAccess, false, new AuthorityInformationAccess(new[]
                {
                    new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, OcspUrl)),
                    new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, CaCertUrl(issuer)))
                }));
            }
            switch (kind)
            {
                case Kind.EndEntity:
                    gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
                    gen.AddExtension(X509Extensions.CertificatePolicies, false, new CertificatePolicies(new PolicyInformation(
                        new DerObjectIdentifier(TkCertificatePolicy),
                        new DerSequence(new PolicyQualifierInfo(BaseUrl + "/cps"), new PolicyQualifierInfo(PolicyQualifierID.IdQtUnotice,
                            new UserNotice(null, new DisplayText(DisplayText.ContentTypeUtf8String, LawText)))))));
                    gen.AddExtension(X509Extensions.QCStatements, false, new DerSequence(
                        new QCStatement(new DerObjectIdentifier(EtsiQcCompliance), DerNull.Instance),
                        new QCStatement(new DerObjectIdentifier(TkQcStatement), new DerUtf8String(LawText))));
                    break;
                case Kind.Tsa:
                    gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
                    gen.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
                    break;
                case Kind.Ocsp:
                    gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature));
                    gen.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_OCSPSigning));
                    gen.AddExtension(new DerObjectIdentifier("1.3.6.1.5.5.7.48.1.5"), false, DerNull.Instance);
                    break;
            }
            if (email != null)
            {
                gen.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.Rfc822Name, email)));
            }
            var signingKey = issuer == null ? keyPair.Private : issuer.PrivateKey;
            X509Certificate cert = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", signingKey, random));
            return new StandInCredential(name, cert, keyPair.Private);
        }

        /// <summary>AuthorityKeyIdentifier holding only the keyIdentifier (the issuer's SubjectKeyIdentifier).</summary>
        public static AuthorityKeyIdentifier KeyIdOnly(AsymmetricKeyParameter issuerPublicKey)
        {
            return new AuthorityKeyIdentifier(X509ExtensionUtilities.CreateSubjectKeyIdentifier(issuerPublicKey).GetKeyIdentifier());
        }

        /// <summary>Chain of a certificate up to the root (the certificate first), from the PKI's authorities.</summary>
        public List<X509Certificate> ChainOf(X509Certificate cert)
        {
            var chain = new List<X509Certificate> { cert };
            var current = cert;
            while (!current.IssuerDN.Equivalent(current.SubjectDN, true))
            {
                var ca = FindAuthority(current.IssuerDN);
                if (ca == null || chain.Contains(ca.Certificate))
                    break;
                chain.Add(ca.Certificate);
                current = ca.Certificate;
            }
            return chain;
        }

        /// <summary>The delegated responder issued by the given CA, or null.</summary>
        public StandInCredential OcspResponderOf(StandInCredential ca)
        {
            return new[] { OcspResponder }.Concat(OcspResponders).FirstOrDefault(r => r != null
                && r.Certificate.IssuerDN.Equivalent(ca.Certificate.SubjectDN, true));
        }
    }
}
