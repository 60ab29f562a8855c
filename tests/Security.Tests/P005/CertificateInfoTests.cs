using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Security.Tests.Helpers;
using Xunit;
using ZalneRio;

namespace Security.Tests.P005
{
    /// <summary>
    /// Job: read a certificate through CertificateInfo.
    /// </summary>
    public class CertificateInfoTests
    {
        /// <summary>
        /// Whole seconds in UTC, because certificate times hold no fractions. Reads are compared
        /// after ToUniversalTime.
        /// </summary>
        internal static readonly DateTime NotBefore = new DateTime(2025, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        internal static readonly DateTime NotAfter = new DateTime(2035, 6, 7, 8, 9, 10, DateTimeKind.Utc);

        /// <summary>
        /// The test root CA and an OCSP-signing end-entity certificate it issues, with the extensions CertificateInfo reads.
        /// </summary>
        internal static (X509Certificate root, X509Certificate ee) MakeCertificates()
        {
            // The subject mixes Turkish letters with an e-mail attribute, so name decoding and
            // EMail are both exercised.
            var ee = TestPki.CreateCertificate("C=TR, O=Test Kurum, OU=Birim, SERIALNUMBER=12345678901, CN=Çağrı Şükrü, E=cagri@example.com",
                TestPki.Root, options: new CertOptions
                {
                    Serial = new BigInteger("0AFF3C", 16), NotBefore = NotBefore, NotAfter = NotAfter,
                    CrlUrl = "http://127.0.0.1:8080/test.crl", OcspUrl = "http://127.0.0.1:8080/ocsp",
                    ExtendedKeyUsages = new[] { KeyPurposeID.id_kp_OCSPSigning },
                    QcStatements = new[] { TestPki.QcLimit("TRY", 1000, 2) },
                    Extensions = { (OcspObjectIdentifiers.PkixOcspNocheck.Id, false, DerNull.Instance) }
                });
            return (TestPki.Root.Certificate, ee.Certificate);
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
            // A missing attribute gives null, not an empty string.
            Assert.Null(info.GetSubjectName(NameType.Title));
            Assert.Equal("Test Root CA", info.GetIssuerName(NameType.CN));
            // The distinguished name comes back in certificate order with no spaces after the
            // commas.
            Assert.Equal("C=TR,O=Security Tests,CN=Test Root CA", info.GetIssuerName(NameType.DistinguishedName));
            Assert.Equal(rootInfo.SubjectX500Name, info.IssuerX500Name);

            Assert.Equal("0a ff 3c", info.SerialNumber);
            Assert.Equal(NotBefore, info.NotBefore.ToUniversalTime());
            Assert.Equal(NotAfter, info.NotAfter.ToUniversalTime());
            Assert.Equal("cagri@example.com", info.EMail);
            Assert.Equal(new[] { "http://127.0.0.1:8080/test.crl" }, info.CRLDistributionPoints);
            Assert.Equal(new[] { "http://127.0.0.1:8080/ocsp" }, info.OCSPAddresses);
            // The root has no CRL or OCSP extensions, so these are null, not empty arrays.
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

            // Equality is by content: a second instance built from the ASN.1 round trip must equal
            // the first.
            Assert.Equal(info, new CertificateInfo(info.ToAsnCertificate()));
            Assert.NotEqual(info, rootInfo);
        }

        [Fact]
        public void DownloadsIssuerFromAuthorityInfoAccess()
        {
            var pki = StandInServerFixture.Shared;
            var signer = new CertificateInfo(pki.Signer.Certificate.GetEncoded());

            // The issuer is fetched from the Authority Information Access URL served by the shared
            // fixture.
            CertificateInfo issuer = signer.DownloadIssuerCert(null);
            Assert.Equal(new CertificateInfo(pki.Ca.Certificate.GetEncoded()), issuer);
            Assert.Equal(issuer.SubjectX500Name, signer.IssuerX500Name);
            // A self-signed root has no issuer to fetch and gives null instead of throwing.
            Assert.Null(new CertificateInfo(pki.Root.Certificate.GetEncoded()).DownloadIssuerCert(null));
        }
    }
}
