/*
 * Signs in two steps with the signature value produced outside this process. calculateHash builds
 * the SignedXml, references and optional qualifying properties, and returns the hash to be signed.
 * The base class then reaches sign, which raises OnMobileSign with the hash recomputed from that
 * same state. The handler's signature value and certificate go into KeyInfo before the signature
 * is added. calculateHash must run first, and a handler must be attached before signing.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ZalneRio;

namespace CalvoTec.XmlSigning.Api
{
    public delegate void MobileSignHandler(XmlMobileSigner signer, XmlMobileSignerEventArgs e);

    public class XmlMobileSigner : XmlSigner
    {
        /// <summary>
        /// The event's backing delegate; if it is null, sign throws.
        /// </summary>
        private MobileSignHandler mobileSign;
        /// <summary>
        /// These are set by calculateHash and read by sign, which ties the two calls to one
        /// instance.
        /// </summary>
        private SignedXmlProxy signedXml;
        private Signature signature;

        public event MobileSignHandler OnMobileSign
        {
            add { mobileSign += value; }
            remove
            {
                // The null check avoids subtracting from a delegate that was never attached.
                if (mobileSign != null) mobileSign -= value;
            }
        }

        public XmlMobileSigner(XmlDocument xmlDocument, XmlSigningParams parameters) : base(xmlDocument, parameters)
        {
        }

        public byte[] calculateHash()
        {
            signedXml = createSignedXml(true);
            signedXml.SignedInfo.CanonicalizationMethod = CanonicalizationMethod;
            // The method is fixed at rsa-sha1, whatever digest the parameters ask for.
            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
            buildReferences(signedXml);
            signature = signedXml.Signature;
            signature.SignedInfo = signedXml.SignedInfo;
            signature.Id = SignatureId;
            if (parameters.AddSignedProperties)
            {
                addQualifyingProperties(signedXml);
            }
            // Qualifying properties are added before the hash is taken, so they are covered by it.
            return signedXml.GetHashToBeSigned();
        }

        protected override void sign()
        {
            if (mobileSign == null)
            {
                throw new InvalidOperationException("MobileSign Handler must be assigned before calling Sign method");
            }

            if (signature == null || signedXml == null)
            {
                throw new InvalidOperationException("calculateHash must be called before calling Sign method");
            }

            var eventArgs = new XmlMobileSignerEventArgs();
            // The hash is taken again from the stored SignedXml. If nothing has changed since
            // calculateHash, it matches the value that call returned.
            eventArgs.HashToBeSigned = signedXml.GetHashToBeSigned();

            mobileSign(this, eventArgs);

            // Cancelling leaves the document without a signature.
            if (eventArgs.Cancel) return;
            signature.SignatureValue = eventArgs.SignatureValue;

            X509Certificate2 signerCertificate = new X509Certificate2(eventArgs.Certificate);
            var kv = new RSAKeyValue();
            // Only the public parameters are copied (false), and they are loaded into an RSA key,
            // so the certificate must carry an RSA key.
            kv.Key.FromXmlString(signerCertificate.PublicKey.Key.ToXmlString(false));
            signature.KeyInfo.AddClause(kv);
            var x509Data = new KeyInfoX509Data();
            x509Data.AddCertificate(signerCertificate);
            signature.KeyInfo.AddClause(x509Data);  
            addSignature(signature);
        }
    }
}
