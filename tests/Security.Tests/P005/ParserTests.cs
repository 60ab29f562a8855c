using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Crypto.Operators;
using Xunit;
using ZalneRio.Parsing;
using BcGeneralName = Org.BouncyCastle.Asn1.X509.GeneralName;
using BcGeneralNames = Org.BouncyCastle.Asn1.X509.GeneralNames;

namespace Security.Tests.P005
{
    /// <summary>
    /// Job: 005's parsers on OCSP responses, distribution points, general names and public keys.
    /// </summary>
    public class ParserTests
    {
        [Fact]
        public void ParsesOcspResponse()
        {
            var keys = TestPki.RsaKeys();
            var (root, ee) = CertificateInfoTests.MakeCertificates();
            // Whole seconds in UTC, so the parsed time compares exactly.
            DateTime thisUpdate = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);

            // The responder is identified by its key rather than by a name.
            var gen = new BasicOcspRespGenerator(keys.Public);
            // The CertID names the root as issuer and the end-entity serial, hashed with SHA-1.
            gen.AddResponse(new CertificateID(CertificateID.DigestSha1, root, ee.SerialNumber),
                new RevokedStatus(thisUpdate.AddDays(-1), CrlReason.KeyCompromise), thisUpdate, null, null);
            var basic = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private), null, thisUpdate);

            // The parser is given the BasicOCSPResponse encoding, not an outer OCSPResponse.
            var parser = new OcspResponseParser(basic.GetEncoded());
            Assert.Equal(BelmeTo.X509.CertStatusType.Revoked, parser.CertStatus.Type);
            Assert.Equal(thisUpdate, parser.ThisUpdate.ToUniversalTime());
            Assert.Null(parser.NextUpdate);

            gen = new BasicOcspRespGenerator(keys.Public);
            gen.AddResponse(new CertificateID(CertificateID.DigestSha1, root, ee.SerialNumber),
                CertificateStatus.Good, thisUpdate, thisUpdate.AddHours(6), null);
            parser = new OcspResponseParser(gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private), null, thisUpdate).GetEncoded());
            Assert.Equal(BelmeTo.X509.CertStatusType.Good, parser.CertStatus.Type);
            Assert.Equal(thisUpdate.AddHours(6), parser.NextUpdate.Value.ToUniversalTime());

            // A truncated encoding must throw; any exception type passes.
            Assert.ThrowsAny<Exception>(() => new OcspResponseParser(new byte[] { 0x30, 0x03, 0x02 }));
        }

        [Fact]
        public void ParsesDistributionPointsAndGeneralNames()
        {
            // One general name of each common kind, to check how each is flattened to a string.
            var names = new BcGeneralNames(new[] {
                new BcGeneralName(BcGeneralName.UniformResourceIdentifier, "http://127.0.0.1/a.crl"),
                new BcGeneralName(BcGeneralName.DnsName, "crl.example.test"),
                new BcGeneralName(BcGeneralName.Rfc822Name, "ca@example.test"),
                new BcGeneralName(new X509Name("C=TR, CN=Dizin Adı")),
                new BcGeneralName(BcGeneralName.RegisteredID, "1.2.3.4"),
                new BcGeneralName(BcGeneralName.IPAddress, "127.0.0.1") });
            var dps = new CrlDistPoint(new[] {
                new DistributionPoint(new DistributionPointName(names), null, null),
                new DistributionPoint(new DistributionPointName(DistributionPointName.NameRelativeToCrlIssuer,
                    new DerSet(new Org.BouncyCastle.Asn1.X500.AttributeTypeAndValue(X509Name.CN, new DerUtf8String("rel")))), null, null) });

            var asnDps = new BelmeTo.X509.CRLDistributionPoints();
            asnDps.Decode(dps.GetDerEncoded());
            Assert.Equal(new[] { "http://127.0.0.1/a.crl", "crl.example.test", "ca@example.test", "TR", "Dizin Adı", "1.2.3.4",
                Convert.ToBase64String(IPAddress.Loopback.GetAddressBytes()) },
                new DistributionPointParser(asnDps[0]).DistributionPointName);
            // A name relative to the CRL issuer gives null, not an empty array.
            Assert.Null(new DistributionPointParser(asnDps[1]).DistributionPointName);

            var other = new BelmeTo.X509.GeneralName();
            other.Decode(new BcGeneralName(BcGeneralName.OtherName,
                new DerSequence(new DerObjectIdentifier("1.2.3"), new DerTaggedObject(true, 0, new DerUtf8String("x")))).GetDerEncoded());
            // An otherName yields no values rather than an error.
            Assert.Empty(new GeneralNameParser(other).GetValues());
        }

        [Fact]
        public void ParsesRsaPublicKey()
        {
            var keys = TestPki.RsaKeys();
            var pub = (RsaKeyParameters)keys.Public;
            // A bare PKCS#1 RSAPublicKey, not a SubjectPublicKeyInfo.
            var rsaKey = new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(pub.Modulus, pub.Exponent);

            var parser = new PublicKeyParser(rsaKey.GetDerEncoded());
            // Signum 1 reads the bytes as unsigned, so a leading zero byte does not change the
            // value.
            Assert.Equal(pub.Modulus, new Org.BouncyCastle.Math.BigInteger(1, parser.Modulus));
            Assert.Equal(pub.Exponent, new Org.BouncyCastle.Math.BigInteger(1, parser.PublicExponent));
        }
    }
}
