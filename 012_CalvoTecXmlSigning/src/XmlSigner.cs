namespace CalvoTec.XmlSigning
{
    using System.Xml;
    using System.Security.Cryptography.Xml;

    /// <summary>
    /// Base of the store and device signers. XmlSignerFactory hands out the one the signing mode
    /// names; the result of SignEnveloped is a ds:Signature element for the caller to graft in.
    /// </summary>
    public abstract class XmlSigner
    {
        /// <summary>
        /// The enveloped-signature transform every reference carries.
        /// </summary>
        protected static Transform envelopedTransform = new XmlDsigEnvelopedSignatureTransform();

        /// <summary>
        /// Certificate, store or device the subclass signs with.
        /// </summary>
        protected XmlSigningParams signingParams;

        private string idElementNamespace = SignedXml.XmlDsigNamespaceUrl;

        protected XmlSigner(XmlSigningParams signingParams)
        {
            this.signingParams = signingParams;
        }

        /// <summary>
        /// The namespace whose id attributes resolve "#id" reference URIs.
        /// </summary>
        public string IdElementNamespace
        {
            get { return this.idElementNamespace; }
            set { this.idElementNamespace = value; }
        }

        /// <summary>
        /// Signs the document (or the element refURI names) and returns the signature element.
        /// </summary>
        public abstract XmlElement SignEnveloped(XmlDocument xmlToBeSigned, string digestMethod, string refURI);

        /// <summary>
        /// Checks the first ds:Signature of the document against the key in its KeyInfo; ids are
        /// looked up in idNamespace. False when there is no signature or it does not verify.
        /// </summary>
        public static bool Validate(XmlDocument signedXmlDocument, string idNamespace)
        {
            XmlNodeList signatureNodes = signedXmlDocument.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatureNodes.Count < 1)
            {
                return false;
            }

            WelvirexSignedXml signedXml = new WelvirexSignedXml(signedXmlDocument);
            if (!string.IsNullOrEmpty(idNamespace))
            {
                signedXml.IdElementNamespace = idNamespace;
            }

            signedXml.LoadXml((XmlElement)signatureNodes[0]);
            return signedXml.CheckSignature();
        }
    }
}
