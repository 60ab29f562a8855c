// PAdES with PdfSigner on the stand-in token (SoftHSM2), the stand-in TSA and CRLs
// (stubs/StandInServer). Uses the time-stamp clients of 010 and the settings of the P010 tests.
using System.Collections.Generic;
using System.IO;
using CalvoTec;
using CalvoTec.Archive;
using CalvoTec.PdfSigning;
using CalvoTec.TimeStamp;
using CalvoTec.TimeStamping;
using iTextSharp.text.pdf;
using Security.Tests.Helpers;
using Security.Tests.P006;
using StandIn;
using Welvirex.CryptoHW;
using Xunit;
using ZalneRio;
using ZalneRio.Config;

namespace Security.Tests.P008
{
    [Collection("Token")]
    public class PdfSigningTests
    {
        private static StandInServerFixture fx { get { return StandInServerFixture.Shared; } }

        private static TsHandler tsa()
        {
            return new TsHandler(new TimeStampRequestSender { Url = fx.Server.TsaUrl, UserName = fx.Pki.TsaUser, Password = fx.Pki.TsaPassword, RequireAuthorization = true });
        }

        internal static byte[] Pdf()
        {
            using (var ms = new MemoryStream())
            {
                var doc = new iTextSharp.text.Document();
                PdfWriter.GetInstance(doc, ms);
                doc.Open();
                doc.Add(new iTextSharp.text.Paragraph("Imzalanacak belge"));
                doc.Close();
                return ms.ToArray();
            }
        }

        /// <summary>A 2x2 red PNG for the graphic render mode.</summary>
        private static readonly byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==");

        private static PdfSigningParams parameters(PdfSignatureRenderMode mode, PdfSignatureCertificateLevel level)
        {
            // CSize is the space reserved in the PDF for the CMS; the CMS that goes in must fit in
            // it.
            var p = new PdfSigningParams { CSize = 12000, Page = 1, Reason = "Onay", Location = "Ankara", Layer2Text = "Imzalayan: Pdf Imzaci", CertificateLevel = level };
            // The second signature is moved to another area, so the two appearances do not
            // overlap.
            p.SetSignatureArea(50, 700, 250, 780);
            p.SetRenderMode(mode);
            if (mode == PdfSignatureRenderMode.GraphicAndDescription)
                p.SetImageBytes(png);
            return p;
        }

        [Fact]
        public void Sign_second_signature_list_export_aftersign_and_ltv()
        {
            // The settings of the 010 tests: stand-in roots, revocation by CRL.
            WelvirexConfig cfg = Security.Tests.P010.P010Config.Get();
            StandInCredential credential = fx.NewSigner("Pdf Imzaci");
            var certificate = new CertificateInfo(credential.Certificate.GetEncoded());
            byte[] original = Pdf();

            using (var token = new LoggedInToken())
            {
                Security.Tests.P009.P009Support.Signer(token.Device, credential);
                try
                {
                    var signer = new PdfSigner(token.Device, certificate);
                    PdfSigningResult first = null;
                    foreach (PdfSignatureRenderMode mode in System.Enum.GetValues(typeof(PdfSignatureRenderMode)))
                    {
                        foreach (PdfSignatureCertificateLevel level in System.Enum.GetValues(typeof(PdfSignatureCertificateLevel)))
                        {
                            // Every mode and level signs the same unsigned original; the
                            // signatures are not chained.
                            PdfSigningResult r = signer.Sign(original, parameters(mode, level));
                            Assert.True(r.IsSuccessful, mode + "/" + level + ": " + r.ResultCode + " " + r.Message);
                            // The enum is cast to int, so its values must equal iText's
                            // certification level numbers.
                            Assert.Equal((int)level, new PdfReader(r.SignedPdf).GetCertificationLevel());
                            // Keeps the first successful result as the base for the second
                            // signature.
                            first = first ?? r;
                        }
                    }

                    // The second signature replaces its CMS through AfterSign with one carrying a
                    // signature time stamp (CAdES-T).
                    bool replaced = false;
                    // Registered only after the loop, so none of the earlier signatures gets a
                    // time stamp. The returned bytes replace the CMS that is embedded.
                    signer.AfterSign += (sender, signedBytes, cms) =>
                    {
                        var doc = new Document(signedBytes, cms);
                        new ArchiveManager { Config = cfg }.AddTimeStamp(doc, tsa(), TimeStampType.Signature);
                        replaced = true;
                        return doc.DetachedSignedData;
                    };
                    var p2 = parameters(PdfSignatureRenderMode.Description, PdfSignatureCertificateLevel.NOT_CERTIFIED);
                    p2.SetSignatureArea(300, 700, 500, 780);
                    PdfSigningResult second = signer.AddSignature(first.SignedPdf, p2);
                    Assert.True(second.IsSuccessful, second.Message);
                    Assert.True(replaced);

                    PdfSignerInfo[] infos = PdfSigner.validate(second.SignedPdf, out var crls, out var ocsps);
                    Assert.Equal(2, infos.Length);
                    // The signature time stamp sits inside the CMS, so neither signature counts as
                    // a document time stamp.
                    Assert.All(infos, i => Assert.False(i.IsTimeStamp));
                    List<byte[]> cmses = PdfSigner.GetAsCMS(second.SignedPdf);
                    Assert.Equal(2, cmses.Count);
                    foreach (byte[] cms in cmses)
                    {
                        Result v = new DocumentValidator { Config = cfg }.Validate(cms, cfg.VerificationProvider);
                        Assert.True(v.Code == ResultCode.Successful, v.GetLog());
                    }
                    // cmses[1] is the second signature, the only one that went through AfterSign.
                    Assert.Single(new Document(cmses[1]).SignatureInfos[0].GetTimeStamps(TimeStampType.Signature));

                    // LTV: CRLs of the signer, the TSA and the CAs, then a document time stamp.
                    signer.BeforeLTVZd += (sender, rangeBytes) =>
                    {
                        // Stamps the byte range that PdfSigner passes in; the token becomes the
                        // document time stamp that closes the LTV.
                        TimeStampResult ts = new TimeStamper(tsa(), new DotNetSha256Digestor()).GetTimeStampValue(rangeBytes);
                        Assert.True(ts.Result.Code == ResultCode.Successful, ts.Result.Message);
                        return ts.Data;
                    };
                    var others = new List<CertificateInfo> { new CertificateInfo(fx.Ca.Certificate.GetEncoded()), new CertificateInfo(fx.Root.Certificate.GetEncoded()) };
                    PdfSigningResult ltv = signer.AddLtvToSignature(second.SignedPdf, certificate, new CertificateInfo(fx.Tsa.Certificate.GetEncoded()), others, "CRL");
                    Assert.True(ltv.IsSuccessful, ltv.Message);

                    infos = PdfSigner.validate(ltv.SignedPdf, out crls, out ocsps);
                    // Two signatures plus the document time stamp added by the LTV step.
                    Assert.Equal(3, infos.Length);
                    Assert.Single(infos, i => i.IsTimeStamp);
                    Assert.NotEmpty(crls);
                    PdfSignerInfo stamp = System.Array.Find(infos, i => i.IsTimeStamp);
                    // The stamp is checked over the Contents trimmed to its DER, not the padded
                    // reserved space.
                    Assert.True(TimeStamper.VerifyTimeStamp(stamp.SignedData, trim(stamp.SignatureValue), cfg.VerificationProvider).Result.Code == ResultCode.Successful);

                    // A time-stamp certificate without CRL distribution points: no CRL of its own, the LTV goes on.
                    PdfSigningResult ltvNoCdp = signer.AddLtvToSignature(second.SignedPdf, certificate, new CertificateInfo(TestPki.Tsa.Certificate.GetEncoded()), others, "CRL");
                    Assert.True(ltvNoCdp.IsSuccessful, ltvNoCdp.Message);
                }
                finally
                {
                    // Removes the signer's certificate and key from the token even when an
                    // assertion failed, so later tests start clean.
                    new TokenObjectManager(token.Device).DeleteCertificateAndRSAKeypair(certificate);
                }
            }
        }

        /// <summary>Contents keeps the zero padding of its reserved space: cut it at the DER length.</summary>
        private static byte[] trim(byte[] der)
        {
            // ReadObject reads a single DER object and leaves the trailing zeros unread;
            // re-encoding it gives the signature without the padding.
            using (var input = new Org.BouncyCastle.Asn1.Asn1InputStream(der))
                return input.ReadObject().GetEncoded();
        }
    }
}
