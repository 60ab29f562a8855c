/*
 * Signs with a certificate taken from an X509Store, found by its SHA-1 thumbprint. sign() builds
 * the references first and sets the certificate's private key as the signing key. It then attaches
 * KeyInfo in one of two forms, computes the signature, and appends it through the base class. Sign
 * in the base class then adds the SignatureValue Id.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Welvirex.CryptoHW;

namespace CalvoTec.XmlSigning.Api
{
    class XmlStoreSigner : XmlSigner
    {
        public XmlStoreSigner(XmlDocument xmlDocument, XmlSigningParams parameters):
            base(xmlDocument, parameters)
        {
        }

        protected override void sign()
        {
            SignedXmlProxy signedXml = createSignedXml(true);
            buildReferences(signedXml);
            
            // Throws when no certificate in the store matches the thumbprint.
            X509Certificate2 cert = this.getCertFromStore();
            signedXml.SigningKey = cert.PrivateKey;

            //xml imzalanabilmesi için key bilgisi oluşturuluyor
            KeyInfo keyInfo = new KeyInfo();

            // By default KeyInfo carries the public RSA key plus the certificate. With
            // AddOnlyOasisTokenReference it carries only a token reference to the certificate.
            if (!base.parameters.AddOnlyOasisTokenReference)
            {
                RSAKeyValue rKeyValue = new RSAKeyValue();
                // ToXmlString(false) exports only the public parameters.
                rKeyValue.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
                keyInfo.AddClause(rKeyValue);

                KeyInfoX509Data keyInfoX509Data = new KeyInfoX509Data();
                keyInfoX509Data.AddCertificate(cert);
                keyInfo.AddClause(keyInfoX509Data);
            }
            else
            {
                SecurityTokenReferenceKeyInfoClause reference =
                new SecurityTokenReferenceKeyInfoClause();
                reference.AddCertificate(cert);
                keyInfo.AddClause(reference);
            }
            
            signedXml.KeyInfo = keyInfo;

            SignedInfo signedInfo = signedXml.SignedInfo;
            signedInfo.CanonicalizationMethod = this.CanonicalizationMethod;

            Signature signature = signedXml.Signature;
            signature.SignedInfo = signedInfo;
            // The Id equals SignatureId, so the QualifyingProperties Target and the SignatureValue
            // Id match it.
            signature.Id = this.SignatureId;

            signedXml.ComputeSignature();
            addSignature(signature);
        }

        private X509Certificate2 getCertFromStore()
        {
            X509Store store = new X509Store(base.parameters.StoreName, base.parameters.StoreLocation);
            store.Open(OpenFlags.MaxAllowed);

            // Thumbprints are compared as uppercase hex text; bytes ab 01 become "AB01".
            string certTumbNailStr = toHexStr(base.parameters.SigningCertificateSha1Hash);
            // With validOnly set to false, expired or untrusted certificates also match, and the
            // first match is returned.
            var certCollection = store.Certificates.Find(X509FindType.FindByThumbprint, certTumbNailStr, false);
            if (certCollection == null || certCollection.Count < 1)
            {
                throw new CryptographicException("No certificate found @[" + store.Location.ToString() + "." + store.Name + "] for the given hash value [" + certTumbNailStr + "]");
            }
            return certCollection[0];
        }

        private string toHexStr(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToUpper();
        }
    }
}
