using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Welvirex.Asn1Utils;
using Welvirex.Asn1Utils.X509Extensions;
using Xunit;
using ZalneRio;
using ZalneRio.Parsing;
using X = BelmeTo.X509;
using Esf = BelmeTo.ESF;
using AccessDescription = Welvirex.Asn1Utils.X509Extensions.AccessDescription;
using CurrencyType = Welvirex.Asn1Utils.X509Extensions.CurrencyType;
using QCStatement = Welvirex.Asn1Utils.X509Extensions.QCStatement;
using ExtendedKeyUsage = Welvirex.Asn1Utils.X509Extensions.ExtendedKeyUsage;

namespace Security.Tests.P003
{
    /// <summary>
    /// Job: extensions, names and archive references built with 003's builders, read back through
    /// BelmeTo (and, for the key usage bits, checked against BouncyCastle's reading).
    /// </summary>
    public class BuilderTests
    {
        /// <summary>The extension as it travels: encoded, then decoded by BelmeTo.</summary>
        static X.Extension RoundTrip(ExtensionBuilder builder)
        {
            // The extension is encoded and decoded again, so the asserts see only what another
            // reader would see.
            var ext = new X.Extension();
            ext.Decode(builder.ToExtension().Encode());
            return ext;
        }

        [Fact]
        public void ExtensionsAndNamesReadBack()
        {
            var ku = new KeyUsageBuilder(true);
            ku.KeyUsages.Add(X.KeyUsageFlags.DigitalSignature);
            ku.KeyUsages.Add(X.KeyUsageFlags.NonRepudiation);
            var kuExt = RoundTrip(ku);
            Assert.Equal("2.5.29.15", kuExt.ExtId.Value);
            // The true passed to KeyUsageBuilder comes back as the Critical flag.
            Assert.True(kuExt.Critical.Value);
            // BouncyCastle is used as a second reader so that the bit positions, not just this
            // library's flags, are checked.
            var bcKu = Org.BouncyCastle.Asn1.X509.KeyUsage.GetInstance(Asn1Object.FromByteArray(kuExt.ExtnValue.Octet));
            Assert.Equal(Org.BouncyCastle.Asn1.X509.KeyUsage.DigitalSignature | Org.BouncyCastle.Asn1.X509.KeyUsage.NonRepudiation, bcKu.IntValue);

            var eku = new ExtendedKeyUsageBuilder(false);
            eku.KeyUsages.Add(ExtendedKeyUsage.clientAuth);
            eku.KeyUsages.Add(ExtendedKeyUsage.OCSPSigning);
            var ekuSyntax = new X.ExtKeyUsageSyntax();
            ekuSyntax.Decode(RoundTrip(eku).ExtnValue.Octet);
            // The OIDs come back in the order they were added: clientAuth (.3.2), then OCSPSigning
            // (.3.9).
            Assert.Equal(new[] { "1.3.6.1.5.5.7.3.2", "1.3.6.1.5.5.7.3.9" }, Enumerable.Range(0, ekuSyntax.Count).Select(i => ekuSyntax[i].Value).ToArray());

            var bc = new X.BasicConstraints();
            bc.Decode(RoundTrip(new BasicConstraintsBuilder(true, true, 2)).ExtnValue.Octet);
            Assert.True(bc.CA.Value);
            Assert.Equal(2, bc.PathLenConstraint.Value);

            var cdp = new CrlDistributionPointsBuilder(false);
            cdp.Points.Add(new CrlDistributionPoint("http://127.0.0.1:8080/kok.crl"));
            var dps = new X.CRLDistributionPoints();
            dps.Decode(RoundTrip(cdp).ExtnValue.Octet);
            Assert.Equal(new[] { "http://127.0.0.1:8080/kok.crl" }, new DistributionPointParser(dps[0]).DistributionPointName);

            var aia = new AuthorityInfoAccessBuilder(false);
            aia.AccessDescriptions.Add(new AccessDescription(AccessMethod.ocsp, "http://127.0.0.1:8080/ocsp"));
            aia.AccessDescriptions.Add(new AccessDescription(AccessMethod.caIssuers, "http://127.0.0.1:8080/kok.cer"));
            var aiaSyntax = new X.AuthorityInfoAccessSyntax();
            aiaSyntax.Decode(RoundTrip(aia).ExtnValue.Octet);
            var aiaParser = new AuthorityInfoAccessParser(aiaSyntax);
            Assert.Equal(new[] { "http://127.0.0.1:8080/ocsp" }, aiaParser.AuthorityInfoOCSPAddresses);
            Assert.Equal(new[] { "http://127.0.0.1:8080/kok.cer" }, aiaParser.AuthorityInfoCAIssuerAddresses);

            var policy = new PolicyInfo();
            policy.SetIdentifier("2.16.792.1.61.0.1.5070.1.1");
            policy.AddQualifier(PolicyQualifierType.CPSuri, "http://127.0.0.1:8080/cps");
            policy.AddQualifier(PolicyQualifierType.UserNotice, "Bu sertifika test içindir");
            var cp = new CertificatePoliciesBuilder(false);
            cp.PolicyInfos.Add(policy);
            var policies = new X.CertificatePolicies();
            policies.Decode(RoundTrip(cp).ExtnValue.Octet);
            Assert.Equal("2.16.792.1.61.0.1.5070.1.1", policies[0].PolicyIdentifier.Value);
            Assert.Equal(2, policies[0].PolicyQualifiers.Count);
            // The second qualifier is a UserNotice (id-qt-unotice), so the qualifier order is
            // kept.
            Assert.Equal("1.3.6.1.5.5.7.2.2", policies[0].PolicyQualifiers[1].PolicyQualifierId.Value);

            var qc = new QCStatementsBuilder(false);
            qc.Statements.Add(QCStatement.CreateQcCompliance());
            qc.Statements.Add(QCStatement.CreateQcLimitValue(CurrencyType.TRY, 5000, 0));
            var statements = new X.QCStatements();
            statements.Decode(RoundTrip(qc).ExtnValue.Octet);
            // 0.4.0.1862.1.1 is the QcCompliance statement.
            Assert.Equal("0.4.0.1862.1.1", statements[0].StatementId.Value);
            var limit = new X.QcEuLimitValue();
            // StatementInfo is re-encoded and then read as QcEuLimitValue. The limit is 5000 ×
            // 10^0.
            limit.Decode(statements[1].StatementInfo.Encode());
            Assert.Equal(5000, limit.Amount.Value);
            Assert.Equal(0, limit.Exponent.Value);

            var san = new SubjectAlternativeNameBuilder(false);
            san.AlternativeNames.Add(new AlternativeName(AlternativeNameType.EMail, "ali@example.test"));
            san.AlternativeNames.Add(new AlternativeName(AlternativeNameType.DNS, "www.example.test"));
            san.AlternativeNames.Add(new AlternativeName(AlternativeNameType.URI, "http://127.0.0.1/"));
            var names = new X.SubjectAlternativeName();
            names.Decode(RoundTrip(san).ExtnValue.Octet);
            // Each name's values are flattened in order, so the three kinds must come back as they
            // were added.
            Assert.Equal(new[] { "ali@example.test", "www.example.test", "http://127.0.0.1/" },
                Enumerable.Range(0, names.Count).SelectMany(i => new GeneralNameParser(names[i]).GetValues()).ToArray());

            var sda = new SubjectDirectoryAttributesBuilder(false);
            sda.Attributes.Add(SubjectDirectoryAttribute.CreateDateOfBirthAttr(new DateTime(1980, 1, 2, 0, 0, 0, DateTimeKind.Utc)));
            sda.Attributes.Add(SubjectDirectoryAttribute.CreateCountryOfCitizenshipAttr("TR"));
            var attrs = new X.SubjectDirectoryAttributes();
            attrs.Decode(RoundTrip(sda).ExtnValue.Octet);
            Assert.Equal(new[] { X509Name.DateOfBirth.Id, X509Name.CountryOfCitizenship.Id },
                Enumerable.Range(0, attrs.Count).Select(i => attrs[i].Type.Value).ToArray());

            var nb = new NameBuilder();
            nb.AddMember(NameType.CountryName, "TR");
            nb.AddMember(NameType.OrganizationName, "Test Kurum");
            nb.AddMember(NameType.CommonName, "Çağrı Şükrü");
            var name = new BelmeTo.Name();
            name.Decode(nb.DerEncode());
            var parser = new NameParser(name);
            Assert.Equal("Çağrı Şükrü", parser.GetNameValue(NameType.CommonName));
            Assert.Equal("Test Kurum", parser.GetNameValue(NameType.Organization));
            Assert.Equal("TR", parser.GetNameValue(NameType.C));
            // BouncyCastle prints the RDNs in encoding order, which is the AddMember order. The
            // Turkish letters survive the encoding.
            Assert.Equal("C=TR,O=Test Kurum,CN=Çağrı Şükrü", X509Name.GetInstance(Asn1Object.FromByteArray(nb.DerEncode())).ToString());
        }

        [Fact]
        public void ArchiveReferencesReadBack()
        {
            var ee = TestPki.CreateSigner().Certificate;
            byte[] certBytes = ee.GetEncoded();
            var certId = new Esf.OtherCertID();
            certId.Decode(ArchiveFactory<Esf.OtherCertID>.CreateData(certBytes, new DotNetSha256Digestor()).Encode());
            var certHash = (Esf.OtherHashAlgAndValue)certId.OtherCertHash.Value;
            Assert.Equal("2.16.840.1.101.3.4.2.1", certHash.HashAlgorithm.Algorithm.Value);
            Assert.Equal(DigestUtilities.CalculateDigest("SHA-256", certBytes), certHash.HashValue.Octet);
            // The serial octets are read as a positive magnitude, which ignores any leading 00
            // byte.
            Assert.Equal(ee.SerialNumber, new BigInteger(1, certId.IssuerSerial.SerialNumber.OctetString));

            byte[] crlBytes = TestPki.CreateCrl(TestPki.Intermediate, crlNumber: 42, thisUpdate: new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc)).GetEncoded();
            // This reference uses SHA-1, unlike the SHA-256 certificate reference above, and the
            // hash check below matches that.
            Esf.CrlValidatedID crlId = ArchiveFactory<Esf.CrlValidatedID>.CreateData(crlBytes, new DotNetSha1Digestor());
            var crlRead = new Esf.CrlValidatedID();
            crlRead.Decode(crlId.Encode());
            Assert.Equal(42, crlRead.CrlIdentifier.CrlNumber.Value);
            // Converting to UTC makes the comparison independent of the Kind of the decoded time.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), crlRead.CrlIdentifier.CrlIssuedTime.Value.ToUniversalTime());
            Assert.Equal(DigestUtilities.CalculateDigest("SHA-1", crlBytes),
                ((Esf.OtherHashAlgAndValue)crlRead.CrlHash.Value).HashValue.Octet);
        }
    }
}
