// A CMS built around an externally made signature value (the mobile signature
// flow: MobileUtils makes the attributes, the operator signs them, BuildCms wraps the value), and an
// externally made counter signature added with ZalberenHelper; both verified by the project and by
// BouncyCastle. The "operator" signs with the stand-in PKI's key in the test.
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CalvoTec.Helper;
using CalvoTec.Mobile;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using StandIn;
using Xunit;
using ZalneRio;

namespace Security.Tests.P009
{
    public class MobileSigningTests
    {
        private static byte[] operatorSign(AsymmetricKeyParameter key, byte[] signedAttributes)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, key);
            signer.BlockUpdate(signedAttributes, 0, signedAttributes.Length);
            return signer.GenerateSignature();
        }

        [Fact]
        public void BuildCms_and_external_counter_signature_verify()
        {
            StandInCredential mobile = P009Support.Fx.NewSigner("Mobil Imzaci");
            StandInCredential counter = P009Support.Fx.NewSigner("Mobil Karsi Imzaci");
            byte[] data = Encoding.UTF8.GetBytes("Mobil imza ile imzalanan belge");
            byte[] certificate = mobile.Certificate.GetEncoded();
            var verifier = new ZalveRia.VerificationProvider();

            byte[] attributes = MobileUtils.GetSignedAttributesWithHashV2(SHA256.HashData(data), SHA256.HashData(certificate));
            byte[] cms = MobileUtils.BuildCms(certificate, operatorSign(mobile.PrivateKey, attributes), data, attributes);
            Assert.Equal(ResultCode.Successful, new Document(cms).Verify(verifier).Code);
            SignerInformation signerInfo = new CmsSignedData(cms).GetSignerInfos().GetSigners().Single();
            Assert.True(signerInfo.Verify(mobile.Certificate));

            // A value that does not belong to the attributes is refused.
            byte[] wrong = operatorSign(mobile.PrivateKey, data);
            Assert.NotEqual(ResultCode.Successful, new Document(MobileUtils.BuildCms(certificate, wrong, data, attributes)).Verify(verifier).Code);

            // A counter signature made outside (over the signature value) joins the last signature.
            var generator = new CmsSignedDataGenerator();
            generator.AddSigner(counter.PrivateKey, counter.Certificate, CmsSignedGenerator.DigestSha256);
            SignerInformation external = generator.GenerateCounterSigners(signerInfo).GetSigners().Single();
            byte[] countersigned = ZalberenHelper.AddCounterSignatureToLastSignature(cms, external.ToSignerInfo().GetEncoded(), counter.Certificate.GetEncoded());

            var read = new Document(countersigned);
            Assert.Equal(ResultCode.Successful, read.Verify(verifier).Code);
            ZalneRio.SignatureInfo counterInfo = read.SignatureInfos.Single().SignatureInfos.Single();
            Assert.Equal(counter.Certificate.GetEncoded(), counterInfo.Certificate.RawData);
            Assert.Equal(ResultCode.Successful, counterInfo.Verify(verifier).Code);
            SignerInformation bcCounter = new CmsSignedData(countersigned).GetSignerInfos().GetSigners().Single().GetCounterSignatures().GetSigners().Single();
            Assert.True(bcCounter.Verify(counter.Certificate));
        }
    }
}
