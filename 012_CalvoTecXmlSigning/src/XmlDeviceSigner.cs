namespace CalvoTec.XmlSigning
{
    using System.Xml;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;

    using ZalneRio;
    using Welvirex.CryptoHW;
    using Welvirex.CryptoHW.XmlSigning;
    

    internal class XmlDeviceSigner : XmlSigner
    {
        internal XmlDeviceSigner(XmlSigningParams signingParams) : base(signingParams)
        { }

        /// <summary>
        /// This function is the meat and potatos regarding the Xml Signing msgs, which details whats SignedInfo node contain ect..
        /// </summary>
        /// <param name="xmlToBeSigned">Xml data to be signed, canonized (OR NOT canonized, thats the question, the frame of reference is unding the Signing Procedures, 
        /// in our case we NEVER canonize xml (as this is an SAML app!), signtool however DO canonize!!</param>
        /// <param name="digestMethod">The possible outcome is classed as urme - short for: uri method and it is an PURE reference to the alg.s we intend to use (they need to match the op.s we do!)</param>
        /// <param name="refUri">Is the referal to the element of the given xml being signed, hmm, entire document can also be considered a valid pick! 
        /// OBS signing istself is NOT the issue, where the refUri comes into play is referencing the element which is to be signed, as it is rare
        /// that one have a root frame (or root element) that shall be only signed parts and NOT the entirety of the document!</param>
        /// <returns>The full signature element ready to be grafted into the given xml document</returns>
        public override System.Xml.XmlElement SignEnveloped(System.Xml.XmlDocument xmlToBeSigned, string digestMethod, string refURI)
        {
            // first we try to parse out the possible signing proccess
            ISignatureProvider signer = new XmlDeviceSignFactory(base.signingParams.Device).GetInstance(base.signingParams.SigningCertificate);
            // CryptoConfig maps the digest URI to an algorithm. An unknown URI returns null, and
            // hashing then fails.
            HashAlgorithm digestor = this.createDigestor(SignedXml.XmlDsigSHA1Url);

            WelvirexSignedXml signedXml = new WelvirexSignedXml(xmlToBeSigned);
            signedXml.IdElementNamespace = IdElementNamespace;
            // The canonicalization method must be set before hashing, because the SignedInfo
            // digest is computed with it.
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            // Only an RSA signer gets RSA-SHA1. Every other signer is labelled DSA, and the label
            // has to match what the device actually produces.
            signedXml.SignedInfo.SignatureMethod = signer is XmlRsaSigner ? SignedXml.XmlDsigRSASHA1Url : SignedXml.XmlDsigDSAUrl;

            // The reference is built by hand with its digest already computed, because here the
            // signature comes from the device and not from ComputeSignature.
            Reference reference = ReferenceFactory.CreateReference(xmlToBeSigned, XmlSigner.envelopedTransform, digestMethod, signedXml, refURI);                        
            signedXml.SignedInfo.AddReference(reference);

            // this is the hash of the xml elem in question!
            // compute hashing (UTF8 no BOM thing)
            byte[] hashValue = SignedInfoProxy.GetDigestedOutput(signedXml, digestor);            

            // now generate the signature for the hash
            byte[] generatedSignature = signer.Sign(hashValue);

            // now create Signature element, to be returned
            Signature sig = new Signature()
            {
                SignedInfo = signedXml.SignedInfo,
                SignatureValue = generatedSignature
            };

            // create keyinfo els.
            X509Certificate2 cert = new X509Certificate2(base.signingParams.SigningCertificate.RawData);
            // The key value clause follows the type of the certificate key.
            if (cert.PublicKey.Key is DSA)
            {
                sig.KeyInfo.AddClause(new DSAKeyValue((DSA)cert.PublicKey.Key));
            }
            else
            {
                RSAKeyValue rsaKey = new RSAKeyValue();
                rsaKey.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
                sig.KeyInfo.AddClause(rsaKey);
            }

            // if we go for Microsoft ver. it is enough with pure X509 clause heehf
            KeyInfoX509Data keyData = new KeyInfoX509Data();
            // The certificate is added too, so verifiers can use either the key value or the X509
            // data.
            keyData.AddCertificate(cert);
            sig.KeyInfo.AddClause(keyData);

            // create xml elem of signature stuffage and return it
            return sig.GetXml();           
        }    
        
        /// <summary>
        /// Create hashingObject instance, as factory method does STRING TO instance, we can NOT use
        /// it for or sign dev, since we have direct url insinstead of the expl.s managed by FISK (SunMsWin)
        /// </summary>
        /// <param name="algorithmUrl">Diget unique url</param>
        /// <returns>Valid HashingAlg. instance useable for all our purposes</returns>
        protected HashAlgorithm createDigestor(string algorithmUrl)
        {
            // The algorithm URL itself serves as the CryptoConfig name, which works for the
            // XML-DSig digest URIs the framework registers.
            return (HashAlgorithm)CryptoConfig.CreateFromName(algorithmUrl);
        }

        /// <summary>
        /// IMPORTANT WRT C14N!!
        /// If the xml stated is in canonized state, calculating hashing, no canonzation is needed - since it will 
        /// affect the xml in a negative way (double trouble - double canonization!). If the xml is NOT in canonized 
        /// form, canonization is obligatory for the process to success, the signer MUST use XmlDsigC14Trans. dito,
        /// the petsone who wants to verify validity of the signature MUST do the exact same (dito).
        /// </summary>
        /// <param name="xmlDoc">The xmlDocument containing the Xml, this is where document dependant transform are needed
        /// taking into acc.</param>
        /// <param name="transform">The m INP it can be a C14N or XmlDsig transform. ;)</param>
        /// <param name="digestor">Hashing algorithm (MD5, SHA1, MSFT, whatever ;))</param>
        /// <returns>The signed hash as a byte array.</returns>
        protected byte[] computeXmlDocumentHash(XmlDocument xmlDoc, Transform transform, HashAlgorithm digestor)
        {
            // The transform is applied first and its output is then canonicalized, in that order.
            // Reversing them would change the digest.
            transform.LoadInput(xmlDoc);
            XmlDocument transformedXmlDocument = (XmlDocument)transform.GetOutput(typeof(XmlDocument));

            XmlDsigC14NTransform canTransform = new XmlDsigC14NTransform();
            canTransform.LoadInput(transformedXmlDocument);
            
            // do calc and return
            return canTransform.GetDigestedOutput(digestor);            
        }
    }
}
