using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using CalvoTec.XmlSigning.Api;
using Security.Tests.Helpers;
using Security.Tests.P006;
using Xunit;
using ZalneRio;
using Root = CalvoTec.XmlSigning;
using ApiSigner = CalvoTec.XmlSigning.Api.XmlSigner;
using ApiParams = CalvoTec.XmlSigning.Api.XmlSigningParams;
using ApiMode = CalvoTec.XmlSigning.Api.SigningMode;

namespace Security.Tests.P012
{
    /// <summary>XML signing of 012: the old root API and the Api signers, on the token, the store and a mobile handler.</summary>
    [Collection("Token")]
    public class XmlSigningTests
    {
        /// <summary>XmlSignerFactory with the token and with the store; Validate accepts the result and refuses a change.</summary>
        [Fact]
        public void RootFactory_TokenAndStore_ValidateAcceptsAndRefusesChange()
        {
            X509Certificate2 storeCert = XmlTestSupport.StoreCertificate();
            using (var token = new LoggedInToken())
            {
                var device = new Root.XmlSigningParams
                {
                    SigningMode = Root.SigningMode.Device,
                    Device = token.Device,
                    SigningCertificate = XmlTestSupport.TokenCertificate(token.Device, "Xml Root Token"),
                };
                SignAndValidate(device);
            }

            var store = new Root.XmlSigningParams
            {
                SigningMode = Root.SigningMode.Store,
                SigningCertificateSha1Hash = storeCert.GetCertHash(),
                StoreName = StoreName.My,
                StoreLocation = StoreLocation.CurrentUser,
            };
            SignAndValidate(store);

            store.SigningCertificateSha1Hash = new byte[20];
            Assert.Throws<CryptographicException>(() => Root.XmlSignerFactory.CreateSigner(store).SignEnveloped(XmlTestSupport.NewDocument(), XmlTestSupport.Sha1, ""));
        }

        /// <summary>The root token signer with a SHA-256 reference digest: SignedInfo is still hashed as the declared rsa-sha1 needs.</summary>
        [Fact]
        public void RootFactory_TokenSha256Reference_Validates()
        {
            using (var token = new LoggedInToken())
            {
                var device = new Root.XmlSigningParams
                {
                    SigningMode = Root.SigningMode.Device,
                    Device = token.Device,
                    SigningCertificate = XmlTestSupport.TokenCertificate(token.Device, "Xml Root Token Sha256"),
                };
                XmlDocument doc = XmlTestSupport.NewDocument();
                XmlElement signature = Root.XmlSignerFactory.CreateSigner(device).SignEnveloped(doc, XmlTestSupport.Sha256, "");
                doc.DocumentElement.AppendChild(doc.ImportNode(signature, true));
                Assert.True(Root.XmlSigner.Validate(Reread(doc), null));
            }
        }

        private static void SignAndValidate(Root.XmlSigningParams parameters)
        {
            XmlDocument doc = XmlTestSupport.NewDocument();
            Root.XmlSigner signer = Root.XmlSignerFactory.CreateSigner(parameters);
            XmlElement signature = signer.SignEnveloped(doc, XmlTestSupport.Sha1, "");
            doc.DocumentElement.AppendChild(doc.ImportNode(signature, true));

            XmlDocument reread = Reread(doc);
            Assert.True(Root.XmlSigner.Validate(reread, null));
            reread.DocumentElement.FirstChild.LastChild.InnerText = "99.99";
            Assert.False(Root.XmlSigner.Validate(reread, null));
        }

        /// <summary>The enveloped and enveloping device signers, then a counter signature on the enveloped one.</summary>
        [Fact]
        public void ApiDevice_EnvelopedEnvelopingAndCounterSignature_Verify()
        {
            using (var token = new LoggedInToken())
            {
                var xsp = new ApiParams
                {
                    SigningMode = ApiMode.Device,
                    Device = token.Device,
                    SigningCertificate = XmlTestSupport.TokenCertificate(token.Device, "Xml Api Token"),
                    DigestMethod = XmlTestSupport.Sha256,
                    AddSignedProperties = true,
                };

                // Enveloped XAdES-BES over the whole document, with default settings.
                XmlDocument doc = XmlTestSupport.NewDocument();
                var enveloped = new XmlDeviceSignerEnveloped();
                enveloped.SetDocument(doc);
                enveloped.SignatureHolderElement = doc.DocumentElement;
                enveloped.AddTbsNode("", "", "", "", new XmlDsigEnvelopedSignatureTransform());
                XmlElement signature = enveloped.Sign(xsp);
                Assert.True(ApiSigner.CheckSignature(Reread(doc)));
                AssertTargetsSignature(signature);

                // A counter signature over the first SignatureValue, in its CounterSignature holder.
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
                XmlElement value = (XmlElement)signature.SelectSingleNode("./ds:SignatureValue", ns);
                value.SetAttribute("Id", "SigVal_1");
                XmlElement holder = CounterSignatureHolder(signature);
                var counter = new XmlDeviceSignerEnveloped();
                counter.SetDocument(doc);
                counter.SignatureHolderElement = holder;
                counter.AddTbsNode("SignatureValue", SignedXml.XmlDsigNamespaceUrl, "SigVal_1", "");
                XmlElement counterSignature = counter.Sign(xsp);

                XmlDocument reread = Reread(doc);
                Assert.True(ApiSigner.CheckSignature(reread));
                XmlElement rereadCounter = (XmlElement)reread.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[1];
                Assert.Equal(counterSignature.GetAttribute("Id"), rereadCounter.GetAttribute("Id"));
                Assert.True(ApiSigner.CheckSignature(rereadCounter));
                rereadCounter.OwnerDocument.GetElementsByTagName("SignatureValue", SignedXml.XmlDsigNamespaceUrl)[0].InnerText =
                    Convert.ToBase64String(new byte[256]);
                Assert.False(ApiSigner.CheckSignature(rereadCounter));

                // Enveloping XAdES-BES over an embedded binary document.
                var enveloping = new XmlDeviceSignerEnveloping();
                enveloping.AddDocument(new byte[] { 1, 2, 3, 4, 5 }, true, "doc1");
                XmlElement envelopingSignature = enveloping.Sign(xsp);
                Assert.True(ApiSigner.CheckSignature(envelopingSignature));
                AssertTargetsSignature(envelopingSignature);
            }
        }

        /// <summary>QualifyingProperties/@Target is a same-document reference to the signature.</summary>
        private static void AssertTargetsSignature(XmlElement signature)
        {
            var qualifyingProperties = (XmlElement)signature.GetElementsByTagName("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#")[0];
            Assert.Equal("#" + signature.GetAttribute("Id"), qualifyingProperties.GetAttribute("Target"));
        }

        /// <summary>The Api store signer, the mobile signer whose handler signs with a local key, and the two-step mobile signers (enveloped under a root with prefixed namespaces, and enveloping).</summary>
        [Fact]
        public void ApiStoreAndMobile_Sign_Verify()
        {
            X509Certificate2 storeCert = XmlTestSupport.StoreCertificate();

            XmlDocument doc = XmlTestSupport.NewDocument();
            ApiSigner store = ApiSigner.Create(doc, new ApiParams
            {
                SigningMode = ApiMode.Store,
                SigningCertificateSha1Hash = storeCert.GetCertHash(),
                StoreName = StoreName.My,
                StoreLocation = StoreLocation.CurrentUser,
            });
            store.Sign();
            Assert.True(ApiSigner.CheckSignature(Reread(doc)));

            doc = XmlTestSupport.NewDocument();
            var mobile = (XmlMobileSigner)ApiSigner.Create(doc, new ApiParams
            {
                SigningMode = ApiMode.Mobile,
                SigningCertificate = new CertificateInfo(storeCert.RawData),
                AddSignedProperties = true,
            });
            mobile.OnMobileSign += (signer, e) =>
            {
                e.SignatureValue = XmlTestSupport.MobileSignHash(e.HashToBeSigned, HashAlgorithmName.SHA1);
                e.Certificate = storeCert.RawData;
            };
            mobile.calculateHash();
            mobile.Sign();
            Assert.True(ApiSigner.CheckSignature(Reread(doc)));

            Assert.True(ApiSigner.CheckSignature(Reread(XmlTestSupport.MobileTwoStepEnveloped())));
            var enveloping = new XmlMobileSignerEnveloping();
            enveloping.AddDocument(new byte[] { 9, 8, 7 }, true, "doc1");
            var certInfo = new CertificateInfo(storeCert.RawData);
            byte[] value = XmlTestSupport.MobileSignData(enveloping.calculateHash(new ApiParams { SigningMode = ApiMode.Mobile, SigningCertificate = certInfo, DigestMethod = XmlTestSupport.Sha256, AddSignedProperties = true }), HashAlgorithmName.SHA256);
            XmlDocument signed = enveloping.GetUnsignedSignatureElement();
            Assert.True(XmlArchiveManager.buildXmlSignature(signed, enveloping.GetSignatureId(), value, certInfo));
            Assert.True(ApiSigner.CheckSignature(Reread(signed).DocumentElement));
        }

        /// <summary>A cancelled mobile signature leaves the document unsigned instead of failing.</summary>
        [Fact]
        public void ApiMobileHandler_Cancel_AddsNoSignature()
        {
            XmlDocument doc = XmlTestSupport.NewDocument();
            string before = doc.OuterXml;
            var mobile = (XmlMobileSigner)ApiSigner.Create(doc, new ApiParams
            {
                SigningMode = ApiMode.Mobile,
                SigningCertificate = new CertificateInfo(XmlTestSupport.Fixture.Signer.Certificate.GetEncoded()),
            });
            mobile.OnMobileSign += (signer, e) => e.Cancel = true;
            mobile.calculateHash();
            mobile.Sign();
            Assert.Equal(before, doc.OuterXml);
        }

        /// <summary>Saves and loads the document, as a receiver sees it.</summary>
        internal static XmlDocument Reread(XmlDocument doc)
        {
            var copy = new XmlDocument();
            copy.PreserveWhitespace = true;
            copy.LoadXml(doc.OuterXml);
            return copy;
        }

        /// <summary>Object/QualifyingProperties/UnsignedProperties/UnsignedSignatureProperties/CounterSignature, made where missing.</summary>
        private static XmlElement CounterSignatureHolder(XmlElement signature)
        {
            XmlElement parent = signature;
            foreach (string name in new[] { "Object", "QualifyingProperties", "UnsignedProperties", "UnsignedSignatureProperties", "CounterSignature" })
            {
                XmlElement child = (XmlElement)parent.SelectSingleNode("./*[local-name()='" + name + "']");
                if (child == null)
                {
                    child = parent.OwnerDocument.CreateElement(name, name == "Object" ? SignedXml.XmlDsigNamespaceUrl : "http://uri.etsi.org/01903/v1.3.2#");
                    parent.AppendChild(child);
                }
                parent = child;
            }
            return parent;
        }
    }
}
