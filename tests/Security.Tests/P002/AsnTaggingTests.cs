using System;
using BelmeTo;
using BelmeTo.ESF;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Tsp;
using BelmeTo.Exceptions;
using BelmeTo.X509;
using Xunit;
using Certificate = BelmeTo.X509.Certificate;

namespace Security.Tests.P002
{
    /// <summary>Tagging built from scratch, and the error paths of the codec.</summary>
    public class AsnTaggingTests
    {
        /// <summary>SEQUENCE { a [0] EXPLICIT INTEGER, b [1] IMPLICIT OCTET STRING OPTIONAL, c [2] IMPLICIT UTF8String }</summary>
        private class Tagged : AsnSequence
        {
            public AsnInteger A { get; } = new AsnInteger();
            public AsnOctetString B { get; } = new AsnOctetString();
            public AsnUtf8String C { get; } = new AsnUtf8String();

            public Tagged()
            {
                A.SetExplicitTagged(AsnClass.Context_Specific, 0);
                B.SetAsOptional();
                B.SetImplicitTagged(AsnClass.Context_Specific, 1);
                C.SetImplicitTagged(AsnClass.Context_Specific, 2);
                members.Add(A);
                members.Add(B);
                members.Add(C);
            }
        }

        [Fact]
        public void ExplicitAndImplicitTags_EncodeAsDer_AndDecodeBack()
        {
            var built = new Tagged();
            built.A.Value = 5;
            built.B.Octet = new byte[] { 0xAA, 0xBB };
            built.C.Value = "ş";
            byte[] der = built.Encode();
            Assert.Equal(new byte[] { 0x30, 0x0D, 0xA0, 0x03, 0x02, 0x01, 0x05, 0x81, 0x02, 0xAA, 0xBB, 0x82, 0x02, 0xC5, 0x9F }, der);

            var decoded = new Tagged();
            decoded.Decode(der);
            Assert.Equal(5, decoded.A.Value);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, decoded.B.Octet);
            Assert.Equal("ş", decoded.C.Value);

            // The optional implicit member is skipped when absent.
            var withoutB = new Tagged();
            withoutB.Decode(new byte[] { 0x30, 0x09, 0xA0, 0x03, 0x02, 0x01, 0x05, 0x82, 0x02, 0xC5, 0x9F });
            Assert.Null(withoutB.B.Octet);
            Assert.Equal("ş", withoutB.C.Value);
        }

        [Fact]
        public void ExplicitlyTaggedChoices_DecodeAndReencodeByteForByte()
        {
            // TSTInfo.tsa is [0] EXPLICIT GeneralName (here a directoryName).
            var imprint = new Org.BouncyCastle.Asn1.Tsp.MessageImprint(
                new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(new DerObjectIdentifier(TestPki.Sha256Oid)), new byte[32]);
            byte[] tstDer = new TstInfo(new DerObjectIdentifier("1.2.3.4.1"), imprint, new DerInteger(77),
                new Asn1GeneralizedTime(new DateTime(2026, 1, 2, 3, 4, 5, 120, DateTimeKind.Utc)), new Org.BouncyCastle.Asn1.Tsp.Accuracy(new DerInteger(1), null, null), DerBoolean.False,
                new DerInteger(42), new Org.BouncyCastle.Asn1.X509.GeneralName(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Test TSA,C=TR")), null)
                .GetEncoded(Asn1Encodable.Der);
            var tstInfo = new TSTInfo();
            tstInfo.Decode(tstDer);
            Assert.Equal(GeneralNameType.directoryName, tstInfo.Tsa.Type);
            Assert.Equal(42, tstInfo.Nonce.Value);
            Assert.Equal(tstDer, tstInfo.Encode());

            // SignerLocation holds [1] EXPLICIT DirectoryString without the [0] country.
            byte[] locationDer = new Org.BouncyCastle.Asn1.Esf.SignerLocation(null, new DerUtf8String("Ankara"), null).GetEncoded(Asn1Encodable.Der);
            var location = new SignerLocation();
            location.Decode(locationDer);
            Assert.Null(location.CountryName.Value);
            Assert.Equal("Ankara", Utils.getStringValue(location.LocalityName));
            Assert.Equal(locationDer, location.Encode());
        }

        [Fact]
        public void AttributeCertificateParts_DecodeImplicitTags_AndReencodeByteForByte()
        {
            // RFC 5755 is an IMPLICIT TAGS module: V2Form.baseCertificateID is [0] IMPLICIT IssuerSerial.
            var issuer = new Org.BouncyCastle.Asn1.X509.GeneralNames(new Org.BouncyCastle.Asn1.X509.GeneralName(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Test CA,C=TR")));
            byte[] v2FormDer = new Org.BouncyCastle.Asn1.X509.V2Form(issuer, new Org.BouncyCastle.Asn1.X509.IssuerSerial(issuer, new DerInteger(5))).GetEncoded(Asn1Encodable.Der);
            var v2Form = new BelmeTo.X509.Rfc3281.V2Form();
            v2Form.Decode(v2FormDer);
            Assert.Equal(new byte[] { 0x05 }, v2Form.BaseCertificateID.SerialNumber.OctetString);
            Assert.Equal(v2FormDer, v2Form.Encode());

            // AAControls with pathLenConstraint 1 and permittedAttrs [0] IMPLICIT AttrSpec.
            byte[] aaDer = new DerSequence(new DerInteger(1), new DerTaggedObject(false, 0, new DerSequence(new DerObjectIdentifier("2.5.4.72")))).GetEncoded(Asn1Encodable.Der);
            var aaControls = new BelmeTo.X509.Rfc3281.AAControls();
            aaControls.Decode(aaDer);
            Assert.Equal("2.5.4.72", aaControls.PermittedAttrs[0].Value);
            Assert.Equal(aaDer, aaControls.Encode());

            // RFC 5280 PolicyConstraints: requireExplicitPolicy [0] IMPLICIT SkipCerts, inhibitPolicyMapping absent.
            byte[] policyDer = new DerSequence(new DerTaggedObject(false, 0, new DerInteger(2))).GetEncoded(Asn1Encodable.Der);
            var policyConstraints = new PolicyConstraints();
            policyConstraints.Decode(policyDer);
            Assert.Equal(2, policyConstraints.RequireExplicitPolicy.Value);
            Assert.Equal(policyDer, policyConstraints.Encode());
        }

        [Fact]
        public void ExplicitTagOverImplicit_IsRefused()
        {
            var value = new AsnInteger();
            value.SetImplicitTagged(AsnClass.Context_Specific, 3);
            Assert.Throws<AsnForbiddenOperationException>(() => value.SetExplicitTagged(AsnClass.Context_Specific, 4));
        }

        [Fact]
        public void WrongTag_ThrowsAsnUnmatchException()
        {
            // An OCTET STRING where a certificate (SEQUENCE) is expected, and [1] where [0] is expected.
            Assert.Throws<AsnUnmatchException>(() => new Certificate().Decode(new byte[] { 0x04, 0x01, 0x00 }));
            var tagged = new Tagged();
            Assert.Throws<AsnUnmatchException>(() => tagged.Decode(new byte[] { 0x30, 0x05, 0xA1, 0x03, 0x02, 0x01, 0x05 }));
            // The serial number (after 30 82 LL LL, 30 82 LL LL and the version A0 03 02 01 02) tagged as an OCTET STRING.
            byte[] der = TestPki.CreateSigner().Der;
            Assert.Equal(0x02, der[13]);
            der[13] = 0x04;
            Assert.Throws<AsnUnmatchException>(() => new Certificate().Decode(der));
        }

        [Fact]
        public void TruncatedInput_ThrowsAsnExceptions()
        {
            byte[] der = TestPki.CreateSigner().Der;
            // The outer length promises more bytes than are left.
            Assert.Throws<AsnInvalidLengthValue>(() => new Certificate().Decode(der.AsSpan(0, der.Length / 2).ToArray()));
            // A header cut after the tag byte.
            Assert.ThrowsAny<AsnException>(() => new AsnInteger().Decode(new byte[] { 0x02 }));
            // Length of content shorter than announced (short form).
            Assert.Throws<AsnInvalidLengthValue>(() => new AsnOctetString().Decode(new byte[] { 0x04, 0x05, 0x01 }));
        }

        [Fact]
        public void EncodingUninitialisedMember_ThrowsAsnUninitializedException()
        {
            var tagged = new Tagged();
            tagged.A.Value = 1; // C is required and unset
            Assert.Throws<AsnUninitializedException>(() => tagged.Encode());
            Assert.Throws<AsnUninitializedException>(() => new AlgorithmIdentifier().Encode());
            Assert.Throws<AsnUninitializedException>(() => new AsnGeneralizedTime().Encode());
        }
    }
}
