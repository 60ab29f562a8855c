/*
 * Produces an XML signature whose value comes from a signer obtained for the configured device,
 * certificate and digest method. The sign method builds a SignedXmlProxy in signing mode and sets
 * the canonicalization and signature methods. It then adds the references and the optional XAdES
 * qualifying properties, and only after that takes the hash the signer signs. After the value is
 * stored, KeyInfo is filled either with the public key and certificate or with a single security
 * token reference, and the finished signature is passed to addSignature.
 */
using System.Xml;
using ZalneRio;
using Welvirex.CryptoHW.XmlSigning;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using CalvoTec;
using System.Security.Cryptography.X509Certificates;


namespace CalvoTec.XmlSigning.Api
{
    public class XmlDeviceSigner: XmlSigner
    {
        public XmlDeviceSigner(XmlDocument xmlDocument, XmlSigningParams parameters)
            : base(xmlDocument, parameters)
        {
        }

        protected override void sign()
        {
            ISignatureProvider signer = new XmlDeviceSignFactory(parameters.Device).GetInstance(parameters.SigningCertificate, parameters.DigestMethod);
            HashAlgorithm digestor = createDigestor();
            SignedXmlProxy signedXml = createSignedXml(true);
            signedXml.SignedInfo.CanonicalizationMethod = CanonicalizationMethod;
            // The signature method follows the signer type and the digest actually signed: RSA uses
            // rsa-sha1, rsa-sha384, rsa-sha512 or rsa-sha256; other signers use dsa-sha256 or dsa-sha1.
            string digest = parameters.DigestMethod ?? "";
            signedXml.SignedInfo.SignatureMethod = signer is XmlRsaSigner ?
                (digest == "http://www.w3.org/2000/09/xmldsig#sha1" ? "http://www.w3.org/2000/09/xmldsig#rsa-sha1" :
                 digest.EndsWith("#sha512") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512" :
                 digest.EndsWith("#sha384") ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384" :
                 "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256") :
                (digest.EndsWith("#sha256") ? "http://www.w3.org/2009/xmldsig11#dsa-sha256" : "http://www.w3.org/2000/09/xmldsig#dsa-sha1");

            buildReferences(signedXml);

            Signature signature = signedXml.Signature;
            signature.SignedInfo = signedXml.SignedInfo;
            signature.Id = SignatureId;

            // Add xades-bes:QualifyingProperties
            if (parameters.AddSignedProperties)
            {
                addQualifyingProperties(signedXml);
            }

            // The hash is taken from the SignedXml as it stands here, after the references and the
            // optional qualifying properties have been added.
            byte[] hashToBeSigned = signedXml.GetHashToBeSigned(digestor);
            byte[] signatureValue = signer.Sign(hashToBeSigned);
            signature.SignatureValue = signatureValue;

            // The certificate is rebuilt from its raw bytes so the framework's X509Certificate2
            // can supply the public key and the subject name.
            X509Certificate2 cert = new X509Certificate2(parameters.SigningCertificate.RawData);

            if (!parameters.AddOnlyOasisTokenReference)
            {
                // Every key that is not DSA takes the RSA branch.
                if (cert.PublicKey.Key is DSA)
                {
                    DSAKeyValue dsaKey = new DSAKeyValue();
                    dsaKey.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
                    signature.KeyInfo.AddClause(dsaKey);
                }
                else
                {
                    RSAKeyValue key = new RSAKeyValue();
                    key.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
                    signature.KeyInfo.AddClause(key);
                }

                KeyInfoX509Data keyInf = new KeyInfoX509Data();

                if (parameters.AddSubjectName)
                {
                    keyInf.AddSubjectName(cert.SubjectName.Name);
                }

                keyInf.AddCertificate(cert);
                signature.KeyInfo.AddClause(keyInf);
            }
            else
            { 
                SecurityTokenReferenceWSSKeyInfoClause tokenClause = new SecurityTokenReferenceWSSKeyInfoClause();
                tokenClause.SetBinarySecurityTokenIdValue(this.parameters.BinarySecurityTokenIdValue);
                signature.KeyInfo.AddClause(tokenClause);
            }

            addSignature(signature);
        }
    }
}
