using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using ZalneRio;

namespace Security.Tests.P006
{
    /// <summary>Certificates for keys on the token, issued at run time by a BouncyCastle test CA.</summary>
    internal static class TestCertificates
    {
        /// <summary>
        /// Shared by every Save in NewPfx; the PKCS#12 salts and IVs are drawn from it.
        /// </summary>
        private static readonly SecureRandom random = new SecureRandom();
        /// <summary>
        /// One CA key pair for the whole test process: every certificate Issue makes is signed by
        /// this key under the same issuer name.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair ca = TestPki.RsaKeys();
        /// <summary>
        /// Seeded from the clock so serials differ between runs; Interlocked.Increment keeps them
        /// unique when tests issue in parallel within one run.
        /// </summary>
        private static long serial = DateTime.UtcNow.Ticks;

        /// <summary>Issues a certificate for the given DER SubjectPublicKeyInfo (kept as it is, e.g. an RSASSA-PSS key).</summary>
        public static byte[] Issue(byte[] subjectPublicKeyInfo, string commonName)
        {
            var tbs = new V3TbsCertificateGenerator();
            tbs.SetSerialNumber(new DerInteger(BigInteger.ValueOf(Interlocked.Increment(ref serial))));
            tbs.SetIssuer(new X509Name("CN=Token Test CA,O=Security Tests,C=TR"));
            // commonName goes into the name string as it is, so it must not hold ',' or '=', which
            // X509Name would read as new attributes.
            tbs.SetSubject(new X509Name("CN=" + commonName + ",SERIALNUMBER=12345678901,O=Security Tests,C=TR"));
            // Backdated five minutes so the certificate is already valid to a check made right
            // after issue; it then stays valid for 30 days.
            tbs.SetStartDate(new Time(DateTime.UtcNow.AddMinutes(-5)));
            tbs.SetEndDate(new Time(DateTime.UtcNow.AddDays(30)));
            // The caller's SubjectPublicKeyInfo is parsed and kept, so key parameters such as
            // RSASSA-PSS ones reach the certificate.
            tbs.SetSubjectPublicKeyInfo(SubjectPublicKeyInfo.GetInstance(subjectPublicKeyInfo));
            // The same identifier goes into the TBS and the outer certificate, as X.509 requires,
            // and must match the SHA256withRSA signer below.
            var sigAlg = new AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance);
            tbs.SetSignature(sigAlg);
            TbsCertificateStructure tbsCert = tbs.GenerateTbsCertificate();
            ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, ca.Private);
            // The CA signs exactly the DER bytes that are embedded in the returned certificate.
            byte[] tbsDer = tbsCert.GetDerEncoded();
            signer.BlockUpdate(tbsDer, 0, tbsDer.Length);
            return new X509CertificateStructure(tbsCert, sigAlg, new DerBitString(signer.GenerateSignature())).GetDerEncoded();
        }

        /// <summary>
        /// Overload for the token's key type: encodes the key, issues, and wraps the DER in
        /// CertificateInfo.
        /// </summary>
        public static CertificateInfo Issue(BelmeTo.X509.SubjectPublicKeyInfo spki, string commonName)
        {
            return new CertificateInfo(Issue(spki.Encode(), commonName));
        }

        /// <summary>A PKCS#12 file (RSA key and its certificate) protected by the password.</summary>
        public static byte[] NewPfx(string commonName, string password, out AsymmetricCipherKeyPair key, out byte[] certificate)
        {
            key = TestPki.RsaKeys();
            certificate = Issue(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.Public).GetDerEncoded(), commonName);
            X509Certificate cert = new X509CertificateParser().ReadCertificate(certificate);
            // The certificate bag is encrypted with SHA / 3-key Triple-DES PBE.
            Pkcs12Store store = new Pkcs12StoreBuilder().SetCertAlgorithm(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc).Build();
            // The alias is the common name, and the chain holds only the leaf; the test CA
            // certificate is not included.
            store.SetKeyEntry(commonName, new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(cert) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), random);
                return stream.ToArray();
            }
        }
    }
}
