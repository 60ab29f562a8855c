using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Security.Tests.Helpers;
using Xunit;
using ZalneRio;
using BcMonetaryValue = Org.BouncyCastle.Asn1.X509.Qualified.MonetaryValue;

namespace Security.Tests.P005
{
    /// <summary>
    /// Job: read a certificate through CertificateInfo.
    /// </summary>
    public class CertificateInfoTests
    {
        internal static AsymmetricCipherKeyPair NewRsaKeys()
        {
            var g = new RsaKeyPairGenerator();
            g.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 2048));
            return g.GenerateKeyPair();
        }

        internal static readonly DateTime NotBefore = new DateTime(2025, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        internal static readonly DateTime NotAfter = new DateTime(2035, 6, 7, 8, 9, 10, DateTimeKind.Utc);

        /// <summary>
        /// A root CA and an OCSP-signing end-entity certificate with the extensions CertificateInfo reads.
        /// </summary>
        internal static (X509Certificate root, X509Certificate ee) MakeCertificates()
        {
            var rootKeys = NewRsaKeys();
            var eeKeys = NewRsaKeys();
            var rootName = new X509Name("C=TR, O=Test Kök, CN=Test Kök Sertifika");

            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.One);
            g.SetIssuerDN(rootName);
            g.SetSubjectDN(rootName);
            g.SetNotBefore(NotBefore);
            g.SetNotAfter(NotAfter);
            g.SetPublicKey(rootKeys.Public);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            var root = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", rootKeys.Private));

            g = new X509V3CertificateGenerator();
            g.SetSerialNumber(new BigInteger("0AFF3C", 16));
            g.SetIssuerDN(rootName);
            g.SetSubjectDN(new X509Name("C=TR, O=Test Kurum, OU=Birim, SERIALNUMBER=12345678901, CN=Çağrı Şükrü, E=cagri@example.com"));
            g.SetNotBefore(NotBefore);
            g.SetNotAfter(NotAfter);
            g.SetPublicKey(eeKeys.Public);
            g.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] {
                new DistributionPoint(new DistributionPointName(new GeneralNames(
                    new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:8080/test.crl"))), null, null) }));
            g.AddExtension(X509Extensions.AuthorityInfoAccess, false, new AuthorityInformationAccess(new[] {
                new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:8080/ocsp")),
                new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:8080/root.cer")) }));
            g.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_OCSPSigning));
            g.AddExtension(OcspObjectIdentifiers.PkixOcspNocheck, false, DerNull.Instance);
            g.AddExtension(X509Extensions.QCStatements, false, new DerSequence(
                new QCStatement(EtsiQCObjectIdentifiers.IdEtsiQcsLimitValue, new BcMonetaryValue(new Iso4217CurrencyCode("TRY"), 1000, 2))));
            var ee = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", rootKeys.Private));
            return (root, ee);
        }

        [Fact]
        public void ReadsCertificateFields()
        {
            var (root, ee) = MakeCertificates();
            var info = new CertificateInfo(ee.GetEncoded());
            var rootInfo = new CertificateInfo(root.GetEncoded());

            Assert.Equal("Çağrı Şükrü", info.GetSubjectName(NameType.CommonName));
            Assert.Equal("Çağrı Şükrü", info.GetSubjectName(NameType.NameAndSurname));
            Assert.Equal("Test Kurum", info.GetSubjectName(NameType.O));
            Assert.Equal("Birim", info.GetSubjectName(NameType.OrganizationalUnit));
            Assert.Equal("TR", info.GetSubjectName(NameType.Country));
            Assert.Equal("12345678901", info.GetSubjectName(NameType.SERIAL_NUMBER));
            Assert.Null(info.GetSubjectName(NameType.Title));
            Assert.Equal("Test Kök Sertifika", info.GetIssuerName(NameType.CN));
            Assert.Equal("CN=Test Kök Sertifika,O=Test Kök,C=TR", info.GetIssuerName(NameType.DistinguishedName));
            Assert.Equal(rootInfo.SubjectX500Name, info.IssuerX500Name);

            Assert.Equal("0a ff 3c", info.SerialNumber);
            Assert.Equal(NotBefore, info.NotBefore.ToUniversalTime());
            Assert.Equal(NotAfter, info.NotAfter.ToUniversalTime());
            Assert.Equal("cagri@example.com", info.EMail);
            Assert.Equal(new[] { "http://127.0.0.1:8080/test.crl" }, info.CRLDistributionPoints);
            Assert.Equal(new[] { "http://127.0.0.1:8080/ocsp" }, info.OCSPAddresses);
            Assert.Null(rootInfo.CRLDistributionPoints);
            Assert.Null(rootInfo.OCSPAddresses);

            Assert.True(rootInfo.IsRoot);
            Assert.True(rootInfo.IsSubOrMainRoot);
            Assert.False(info.IsRoot);
            Assert.False(info.IsSubOrMainRoot);
            Assert.True(info.IsOCSPSigningCertificate);
            Assert.True(info.OcspNoCheck);
            Assert.False(rootInfo.IsOCSPSigningCertificate);
            Assert.False(rootInfo.OcspNoCheck);

            ZalneRio.MonetaryValue limit = info.GetMonetaryLimit();
            Assert.Equal(1000, limit.Amount);
            Assert.Equal(2, limit.Exponent);
            Assert.Equal(CurrencyType.TRY, limit.Type);
            Assert.Null(rootInfo.GetMonetaryLimit());

            Assert.Equal(info, new CertificateInfo(info.ToAsnCertificate()));
            Assert.NotEqual(info, rootInfo);
        }

        [Fact]
        public void DownloadsIssuerFromAuthorityInfoAccess()
        {
            var pki = StandInServerFixture.Shared;
            var signer = new CertificateInfo(pki.Signer.Certificate.GetEncoded());

            CertificateInfo issuer = signer.DownloadIssuerCert(null);
            Assert.Equal(new CertificateInfo(pki.Ca.Certificate.GetEncoded()), issuer);
            Assert.Equal(issuer.SubjectX500Name, signer.IssuerX500Name);
            Assert.Null(new CertificateInfo(pki.Root.Certificate.GetEncoded()).DownloadIssuerCert(null));
        }
    }
}
