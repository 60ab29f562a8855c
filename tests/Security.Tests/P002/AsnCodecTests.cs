using System;
using System.Text;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.Exceptions;
using BelmeTo.pkcs10;
using BelmeTo.X509;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Xunit;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;
using BcCrlReason = Org.BouncyCastle.Asn1.X509.CrlReason;
using Certificate = BelmeTo.X509.Certificate;
using TimeStampToken = BelmeTo.X509.TimeStampToken;

namespace Security.Tests.P002
{
    /// <summary>Jobs of part 002: decode and re-encode PKIX and CMS structures made by BouncyCastle.</summary>
    public class AsnCodecTests
    {
        private static byte[] Sha256(byte[] data) => DigestUtilities.CalculateDigest("SHA-256", data);

        /// <summary>
        /// An extension value is an OCTET STRING that wraps the DER of the extension's own type.
        /// </summary>
        private static T DecodeExtension<T>(Extensions extensions, string oid) where T : AsnType, new()
        {
            var value = new T();
            value.Decode(extensions[oid].ExtnValue.Octet);
            return value;
        }

        [Fact]
        public void Certificate_DecodesFieldsAndExtensions_AndReencodesByteForByte()
        {
            var options = new CertOptions
            {
                CrlUrl = "http://127.0.0.1:1/test.crl",
                OcspUrl = "http://127.0.0.1:1/ocsp",
                PolicyOids = new[] { "2.16.792.1.2.1.1.5.7.1.9" },
                QcStatements = new[] { TestPki.QcCompliance(), TestPki.QcLimit("TRY", 1000, 0) }
            };
            var signer = TestPki.CreateSigner(options: options);
            byte[] der = signer.Der;

            var cert = new Certificate();
            cert.Decode(der);
            var tbs = cert.TbsCertificate;

            Assert.Equal(signer.Certificate.SubjectDN.GetEncoded(), tbs.Subject.Encode());
            Assert.Equal(TestPki.Intermediate.Certificate.SubjectDN.GetEncoded(), tbs.Issuer.Encode());
            // BouncyCastle's ToByteArray gives two's complement with a leading 00 when the top bit
            // is set, the same as DER INTEGER content.
            Assert.Equal(signer.Certificate.SerialNumber.ToByteArray(), tbs.SerialNumber.OctetString);
            Assert.Equal(signer.Certificate.NotBefore, tbs.Validity.NotBefore.Value);
            Assert.Equal(signer.Certificate.NotAfter, tbs.Validity.NotAfter.Value);

            var keyUsage = DecodeExtension<KeyUsage>(tbs.Extensions, "2.5.29.15");
            Assert.Equal((long)(KeyUsageFlags.DigitalSignature | KeyUsageFlags.NonRepudiation), keyUsage.ValueAsInteger);

            var crlDp = DecodeExtension<CRLDistributionPoints>(tbs.Extensions, CertificateExtensions.CRLDistributionPoints);
            var dpName = crlDp[0].DistributionPoint_;
            Assert.Equal(DistributionPointNameType.fullName, dpName.Type);
            var uri = ((GeneralNames)dpName.Value)[0];
            Assert.Equal(GeneralNameType.uniformResourceIdentifier, uri.Type);
            Assert.Equal(options.CrlUrl, ((AsnIA5String)uri.Value).Value);

            var aia = DecodeExtension<AuthorityInfoAccessSyntax>(tbs.Extensions, "1.3.6.1.5.5.7.1.1");
            Assert.Equal("1.3.6.1.5.5.7.48.1", aia[0].AccessMethod.Value);
            Assert.Equal(options.OcspUrl, ((AsnIA5String)aia[0].AccessLocation.Value).Value);

            var qc = DecodeExtension<QCStatements>(tbs.Extensions, "1.3.6.1.5.5.7.1.3");
            Assert.Equal(2, qc.Count);

            // Byte-identical re-encoding keeps the issuer's signature over the TBS part valid.
            Assert.Equal(der, cert.Encode());
        }

        [Fact]
        public void Crl_FullAndLite_DecodeAndReencodeByteForByte()
        {
            var crl = TestPki.CreateCrl(TestPki.Intermediate, new[] { BcBigInteger.ValueOf(1001), BcBigInteger.ValueOf(200000) }, crlNumber: 7);
            byte[] der = crl.GetEncoded();

            var full = new CertificateList();
            full.Decode(der);
            var tbs = full.TbsCertList;
            Assert.Equal(crl.IssuerDN.GetEncoded(), tbs.Issuer.Encode());
            Assert.Equal(crl.ThisUpdate, tbs.ThisUpdate.Value);
            Assert.Equal(2, tbs.RevokedCertificates.Count);
            // Serial 1001 is 0x03E9, so the INTEGER content is the two bytes 03 E9.
            Assert.Equal(new byte[] { 0x03, 0xE9 }, tbs.RevokedCertificates[0].UserCertificate.OctetString);
            var reason = new CRLReason();
            reason.Decode(tbs.RevokedCertificates[1].CrlEntryExtensions["2.5.29.21"].ExtnValue.Octet);
            Assert.Equal(CRLReasonFlags.keyCompromise, reason.Reason);
            // CRL number 7 as a DER INTEGER is tag 02, length 01, value 07.
            Assert.Equal(new byte[] { 0x02, 0x01, 0x07 }, tbs.CrlExtensions[CrlExtensions.CrlNumber].ExtnValue.Octet);
            Assert.Equal(der, full.Encode());

            var lite = new BelmeTo.Extras.CertificateListLite();
            lite.Decode(der);
            Assert.Equal(crl.IssuerDN.GetEncoded(), lite.TbsCertList.Issuer.Encode());
            Assert.NotNull(lite.TbsCertList.CrlExtensions[CrlExtensions.AuthorityKeyIdentifier]);
            Assert.Equal(der, lite.Encode());
        }

        [Fact]
        public void OcspResponse_DecodesRevokedStatus_AndReencodesByteForByte()
        {
            var signer = TestPki.CreateSigner();
            var revokedAt = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            byte[] der = TestPki.CreateOcspResponse(signer.Certificate, TestPki.Intermediate.Certificate,
                new RevokedStatus(revokedAt, BcCrlReason.KeyCompromise)).GetEncoded();

            var response = new OCSPResponse();
            response.Decode(der);
            Assert.Equal(OCSPResponseStatusFlags.Successful, response.ResponseStatus.Status);
            // This OID marks a basic OCSP response, so ResponseBytes.Response holds a
            // BasicOCSPResponse.
            Assert.Equal("1.3.6.1.5.5.7.48.1.1", response.ResponseBytes.ResponseType.Value);

            var basic = new BasicOCSPResponse();
            basic.Decode(response.ResponseBytes.Response.Octet);
            Assert.Equal(ResponderIdType.name, basic.TbsResponseData.ResponderID.Type);
            var single = basic.TbsResponseData.Responses[0];
            Assert.Equal(signer.Certificate.SerialNumber.ToByteArray(), single.CertID.SerialNumber.OctetString);
            Assert.Equal(CertStatusType.Revoked, single.CertStatus.Type);
            Assert.Equal(revokedAt, ((RevokedInfo)single.CertStatus.Value).RevocationTime.Value);
            Assert.Equal(TestPki.OcspResponder.Der, basic.Certs[0].Encode());

            // The inner BasicOCSPResponse is checked against the octet string that carries it, and
            // then the outer response.
            Assert.Equal(response.ResponseBytes.Response.Octet, basic.Encode());
            Assert.Equal(der, response.Encode());
        }

        [Fact]
        public void Pkcs10_DecodesAndReencodesByteForByte()
        {
            var request = TestPki.CreatePkcs10("CN=Test Request,O=Security Tests,C=TR");
            byte[] der = request.GetEncoded();

            var decoded = new CertificationRequest();
            decoded.Decode(der);
            Assert.Equal(request.GetCertificationRequestInfo().Subject.GetEncoded(), decoded.CertificationRequestInfo.Subject.Encode());
            Assert.Equal("1.2.840.113549.1.1.11", decoded.SignatureAlgorithm.Algorithm.Value);
            Assert.Equal(der, decoded.Encode());
        }

        [Fact]
        public void CmsSignedData_WithCadesAttributes_DecodesSignerAndReencodesByteForByte()
        {
            var signer = TestPki.CreateSigner();
            var signingTime = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            byte[] content = Encoding.UTF8.GetBytes("imzalanacak veri");
            byte[] der = TestPki.CreateCadesSignedData(content, signer, signingTime: signingTime);

            var contentInfo = new ContentInfo();
            contentInfo.Decode(der);
            Assert.Equal("1.2.840.113549.1.7.2", contentInfo.ContentType.Value);
            var signedData = new SignedData();
            // ContentInfo.content is [0] EXPLICIT, so SignedData must take that tag before it
            // decodes the content's encoding.
            signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
            signedData.Decode(contentInfo.Content.Encode());

            Assert.Equal(content, signedData.EncapContentInfo.EContent.Octet);
            Assert.Equal(3, signedData.Certificates.Count);
            var signerInfo = signedData.SignerInfos[0];
            Assert.Equal(SignerIdentifierType.issuerAndSerialNumber, signerInfo.Sid.Type);
            var sid = (IssuerAndSerialNumber)signerInfo.Sid.Value;
            Assert.Equal(signer.Certificate.SerialNumber.ToByteArray(), sid.SerialNumber.OctetString);
            Assert.Equal(TestPki.Sha256Oid, signerInfo.DigestAlgorithm.Algorithm.Value);

            var time = new SigningTime();
            // An attribute's values form a SET, and only the first value is decoded. The OIDs are
            // signingTime (.9.5) and messageDigest (.9.4).
            time.Decode(Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.5").Values[0].Encode());
            Assert.Equal(signingTime, time.Value);
            var digest = new MessageDigest();
            digest.Decode(Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.4").Values[0].Encode());
            Assert.Equal(Sha256(content), digest.Octet);
            var signingCert = new SigningCertificateV2();
            signingCert.Decode(Utils.GetAttributeByOid(signerInfo.SignedAttrs, CryptographicOids.SIGNING_CERTv2).Values[0].Encode());
            var certId = signingCert.Certs[0];
            Assert.Null(certId.HashAlgorithm.Algorithm.Value); // DEFAULT sha256, left out
            Assert.Equal(Sha256(signer.Der), certId.CertHash.Octet);
            Assert.Equal(signer.Certificate.SerialNumber.ToByteArray(), certId.IssuerSerial.SerialNumber.OctetString);

            // The signature covers the signed attributes re-encoded as a SET.
            var signedAttributes = new SignedAttributes();
            // Encoding SignedAttrs itself would carry its [0] implicit tag, so the members are
            // copied into a SignedAttributes that encodes as a SET.
            for (int i = 0; i < signerInfo.SignedAttrs.Count; i++)
                signedAttributes.Add(signerInfo.SignedAttrs[i]);
            var verifier = SignerUtilities.GetSigner("SHA256WithRSA");
            verifier.Init(false, signer.Keys.Public);
            byte[] toBeSigned = signedAttributes.Encode();
            verifier.BlockUpdate(toBeSigned, 0, toBeSigned.Length);
            Assert.True(verifier.VerifySignature(signerInfo.Signature.Octet));

            // The re-encoded SignedData goes back into the content first, so the outer comparison
            // also covers the inner re-encode.
            contentInfo.Content.Decode(signedData.Encode());
            Assert.Equal(der, contentInfo.Encode());
        }

        [Fact]
        public void TimeStampToken_ReadsFractionalGenTimeAndMessageImprint()
        {
            byte[] data = Encoding.UTF8.GetBytes("zaman damgasi");
            var genTime = new DateTime(2026, 3, 4, 5, 6, 7, 890, DateTimeKind.Utc);
            byte[] der = TestPki.Der(TestPki.CreateTimeStampToken(TestPki.CreateTimeStampRequest(data), genTime));

            var token = new TimeStampToken();
            token.Decode(der);
            var signedData = new SignedData();
            signedData.SetExplicitTagged(AsnClass.Context_Specific, 0);
            signedData.Decode(token.Content.Encode());
            // This OID is id-ct-TSTInfo, which means EContent holds the TSTInfo DER.
            Assert.Equal("1.2.840.113549.1.9.16.1.4", signedData.EncapContentInfo.EContentType.Value);

            byte[] tstInfoDer = signedData.EncapContentInfo.EContent.Octet;
            // DER GeneralizedTime drops trailing fraction zeros, so 890 ms is written as ".89".
            Assert.Contains("20260304050607.89Z", Encoding.ASCII.GetString(tstInfoDer));
            var tstInfo = new TSTInfo();
            tstInfo.Decode(tstInfoDer);
            Assert.Equal(genTime, tstInfo.GenTime.Value);
            Assert.Equal(TestPki.Sha256Oid, tstInfo.MessageImprint.HashAlgorithm.Algorithm.Value);
            Assert.Equal(Sha256(data), tstInfo.MessageImprint.HashedMessage.Octet);
            Assert.Equal(500, tstInfo.Accuracy.Millis.Value);

            token.Content.Decode(signedData.Encode());
            Assert.Equal(der, token.Encode());

            // The same token inside a TimeStampResp, as a TSA answers.
            byte[] responseDer = TestPki.CreateTimeStampResponse(TestPki.CreateTimeStampRequest(data).GetEncoded(), genTime);
            var response = new BelmeTo.X509.TimeStamp.TimeStampResp();
            response.Decode(responseDer);
            Assert.Equal(BelmeTo.X509.PKIStatus.Flags.Granted, response.Status.Status.Value);
            Assert.Equal(responseDer, response.Encode());
        }

        /// <summary>A time-stamp nonce such as "01F" must encode minimally, or a TSA refuses the request.</summary>
        [Theory]
        [InlineData("01F", "02011F")]
        [InlineData("0080", "02020080")]
        [InlineData("ABC", "02020ABC")]
        public void BigInteger_EncodesMinimally(string hex, string der)
        {
            // The hex is padded to whole bytes and then trimmed to the shortest two's complement.
            // For example, "01F" becomes 1F, "0080" keeps 00 because 80 alone would read negative,
            // and "ABC" becomes 0A BC.
            Assert.Equal(der, Convert.ToHexString(new AsnBigInteger(hex).Encode()));
        }

        /// <summary>A negative INTEGER shorter than four bytes, such as -1, reads back with its sign.</summary>
        [Theory]
        [InlineData(-1, "0201FF")]
        [InlineData(128, "02020080")]
        public void Integer_RoundTripsWithSign(int value, string der)
        {
            // -1 fits in the single byte FF. Decoding must sign-extend it to -1, not 255, while
            // 128 needs 00 80.
            Assert.Equal(der, Convert.ToHexString(new AsnInteger { Value = value }.Encode()));
            var decoded = new AsnInteger();
            decoded.Decode(Convert.FromHexString(der));
            Assert.Equal(value, decoded.Value);
        }

        [Theory]
        [InlineData("20260304050607Z", 0L)]
        [InlineData("20260304050607.5Z", 5_000_000L)]
        [InlineData("20260304050607,125Z", 1_250_000L)]
        [InlineData("20260304080607.5+0300", 5_000_000L)]
        public void GeneralizedTime_ReadsFractionsAndOffsets(string text, long fractionTicks)
        {
            // Tag 24 is the universal GeneralizedTime tag. The one-byte length holds only for
            // texts under 128 characters.
            var bytes = new byte[text.Length + 2];
            bytes[0] = 24;
            bytes[1] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text, 0, text.Length, bytes, 2);

            var time = new AsnGeneralizedTime();
            time.Decode(bytes);

            // One tick is 100 ns, so ".5" is 5,000,000 ticks and ",125" is 1,250,000. A comma
            // works as the decimal mark, and 08:06:07+0300 is 05:06:07 UTC.
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc).AddTicks(fractionTicks), time.Value);
        }
    }
}
