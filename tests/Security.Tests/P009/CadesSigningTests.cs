// CAdES-BES signing with ZalneRio.Document on the stand-in token (attached,
// detached, the listed signed attributes, a counter signature), then reading the result back with
// Document, SignatureInfo and DocumentInfo. BouncyCastle's CMS classes check the output on their own.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalvoTec;
using CalvoTec.Info;
using Org.BouncyCastle.Cms;
using Security.Tests.Helpers;
using Security.Tests.P006;
using StandIn;
using Xunit;
using ZalneRio;

namespace Security.Tests.P009
{
    [Collection("Token")]
    public class CadesSigningTests
    {
        /// <summary>
        /// Non-ASCII content, so the UTF-8 bytes must come back unchanged through PlainData.
        /// </summary>
        private static readonly byte[] data = Encoding.UTF8.GetBytes("İmzalanacak CAdES belgesi");

        private static List<Pkcs9Attribute> attributes(System.DateTime signingTime)
        {
            return new List<Pkcs9Attribute>
            {
                new SigningTimeAttr(signingTime),
                new SignaturePolicyIdentifierAttr("2.16.792.1.61.0.1.5070.3.1.1", "2.16.840.1.101.3.4.2.1", new byte[32], "http://127.0.0.1/policy.xml"),
                new SignerLocationAttr("TR", "Ankara", new[] { "Cankaya" }),
                new CommitmentTypeIndicationAttr("1.2.840.113549.1.9.16.6.1"),
                new ContentHintsAttr("1.2.840.113549.1.7.1", "Test belgesi"),
                new ContentIdentifierAttr(Encoding.ASCII.GetBytes("belge-1")),
                new ContentReferenceAttr("1.2.840.113549.1.7.1", Encoding.ASCII.GetBytes("belge-0"), new byte[] { 1, 2, 3 }),
            };
        }

        private static SignerInformation onlySigner(CmsSignedData cms)
        {
            // Single throws unless there is exactly one signer, so every call also asserts that.
            return cms.GetSignerInfos().GetSigners().Single();
        }

        [Fact]
        public void Sign_attached_detached_and_counter_sign_then_read_back()
        {
            StandInCredential credential = P009Support.Fx.NewSigner("Cades Imzaci");
            StandInCredential counter = P009Support.Fx.NewSigner("Cades Karsi Imzaci");
            System.DateTime now = System.DateTime.UtcNow;
            // Cut to whole seconds because the signing-time attribute keeps no fractions; the
            // exact comparison of the read-back time needs this.
            var time = new System.DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, System.DateTimeKind.Utc);
            byte[] attached, detached, countersigned;
            using (var token = new LoggedInToken())
            {
                var document = new Document(data);
                document.Sign(P009Support.Signer(token.Device, credential), attributes(time));
                attached = document.SignedData;
                detached = document.DetachedSignedData;

                // The counter signature is added after the attached and detached forms were taken,
                // so only countersigned carries it.
                document.SignatureInfos[0].SignOver(P009Support.Signer(token.Device, counter), new List<Pkcs9Attribute> { new SigningTimeAttr(time) });
                countersigned = document.SignedData;
            }

            // The output is valid CMS with every requested signed attribute.
            SignerInformation signer = onlySigner(new CmsSignedData(attached));
            // Verify checks the signature value and the message digest attribute against the
            // signer's certificate.
            Assert.True(signer.Verify(credential.Certificate));
            foreach (string oid in new[] { "1.2.840.113549.1.9.3", "1.2.840.113549.1.9.4", "1.2.840.113549.1.9.5", "1.2.840.113549.1.9.16.2.47",
                "1.2.840.113549.1.9.16.2.15", "1.2.840.113549.1.9.16.2.17", "1.2.840.113549.1.9.16.2.16", "1.2.840.113549.1.9.16.2.4",
                "1.2.840.113549.1.9.16.2.7", "1.2.840.113549.1.9.16.2.10" })
                Assert.NotNull(signer.SignedAttributes[new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid)]);
            // A detached CMS carries no content, so the signed data has to be supplied for
            // verification.
            var detachedCms = new CmsSignedData(new CmsProcessableByteArray(data), detached);
            Assert.True(onlySigner(detachedCms).Verify(credential.Certificate));
            // No content in the detached form proves the data was left out.
            Assert.Null(new CmsSignedData(detached).SignedContent);
            SignerInformation counterSigner = onlySigner(new CmsSignedData(countersigned)).GetCounterSignatures().GetSigners().Single();
            Assert.True(counterSigner.Verify(counter.Certificate));

            // Read back through the project's own classes.
            var read = new Document(countersigned);
            Assert.Equal(data, read.PlainData);
            ZalneRio.SignatureInfo info = read.SignatureInfos.Single();
            Assert.Equal(credential.Certificate.GetEncoded(), info.Certificate.RawData);
            Assert.Equal(SignatureType.BES, info.SignatureType);
            // Converted to UTC so the reader may hand back local time without failing the
            // comparison.
            Assert.Equal(time, info.GetSigningTime().ToUniversalTime());
            Assert.NotNull(info.GetSignerLocation());
            Assert.NotNull(info.GetCommitmentType());
            Assert.NotNull(info.GetContentHints());
            Assert.NotNull(info.GetContentIdentifier());
            Assert.NotNull(info.GetContentReference());
            Assert.Equal(counter.Certificate.GetEncoded(), info.SignatureInfos.Single().Certificate.RawData);
            Assert.Equal(ResultCode.Successful, read.Verify(new ZalveRia.VerificationProvider()).Code);
            // The counter signature is verified on its own, apart from the main signature.
            Assert.Equal(ResultCode.Successful, info.SignatureInfos.Single().Verify(new ZalveRia.VerificationProvider()).Code);
            // Joining the plain data with the detached CMS must give the same content back.
            Assert.Equal(data, new Document(data, detached).PlainData);

            string xml = DocumentInfo.Create(read).Serialize();
            // The serialized XML must name both the signer and the counter signer.
            Assert.Contains("Cades Imzaci", xml);
            Assert.Contains("Cades Karsi Imzaci", xml);
            Assert.NotNull(DocumentInfo.FromXml(xml));
        }
    }
}
