namespace CalvoTec.XmlSigning
{
    using System;
    using System.Xml;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;


    /// <summary>
    /// Handling down to path leafe "Store(fysical)SVN & PKCS12(Virtial)SVN"
    /// </summary>
    internal class XmlStoreSigner : XmlSigner
    {
        internal XmlStoreSigner(XmlSigningParams signingParams) : base(signingParams)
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
        public override XmlElement SignEnveloped(XmlDocument xmlToBeSigned, string digestMethod, string refURI)
        {            
            // ok we just rock, now to the rest! -     
            WelvirexSignedXml signedXml = new WelvirexSignedXml(xmlToBeSigned);
            // This must be set before the signature is computed so that references resolve their
            // IDs in the configured namespace.
            signedXml.IdElementNamespace = IdElementNamespace;

            // cert from store
            X509Certificate2 cert = this.getCertFromStore();
            // The private key must be accessible. A certificate without one gives a null key, and
            // signing then fails.
            signedXml.SigningKey = cert.PrivateKey;

            // put cert info in keyinfo & attach
            KeyInfo keyInfo = new KeyInfo();
            // add rsaKey from certificate
            RSAKeyValue rsaKey = new RSAKeyValue();
            // The public key is exported without private parameters, so only the modulus and
            // exponent reach the key info.
            rsaKey.Key.FromXmlString(cert.PublicKey.Key.ToXmlString(false));
            keyInfo.AddClause(rsaKey);

            // if universal format is used / obligatory MIME support Microsoft
            // add the entire keyinfo with its extra x509 stuff
            KeyInfoX509Data keyData = new KeyInfoX509Data();
            keyData.AddCertificate(cert);
            keyInfo.AddClause(keyData);

            // the keyinfo contain all stuff we cannot control wrt what bloody released framework allows us to mess with :D
            signedXml.KeyInfo = keyInfo;

            // BOOOM!
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";

            // reference (ref) wrap - ref to be signed elem + enveloped (allways) + urme set by factory - xDocRef
            Reference reference = new Reference();
            reference.DigestMethod = digestMethod;
            // A null or empty URI refers to the whole document. An "#id" URI is resolved through
            // GetIdElement.
            reference.Uri = refURI;

            // this is default AND ads some xml-canonization.. 
            reference.AddTransform(XmlSigner.envelopedTransform);

            // ref obj will not change or take in data from external instances of urme.
            signedXml.AddReference(reference);

            // ok, now we calculate according to the assigned signer (left in the factory hands of a FISK (HORRIBLE)
            // NOTICE, depending on the transld value bellow the .NET framework (RSA.SignHash which is subsequently 
            // called by ComputeSignature will automatically perform w/ or w/o a hash) Silly encapsualtion, since the
            // hash can be and should be fed into the alg.!!
            signedXml.ComputeSignature();

            // all that took to make a signature, LOL!
            return signedXml.GetXml();           
        }

        /// <summary>
        /// HELPER-METHOD: Retrieve certificate from store (to be abstracted out into the Signing Param.s)
        /// </summary>
        /// <returns>Certificate to be used</returns>
        private X509Certificate2 getCertFromStore()
        {
            X509Store store = new X509Store(signingParams.StoreName, signingParams.StoreLocation);
            // MaxAllowed opens the store with the highest access available, not with a fixed
            // read-only access.
            store.Open(OpenFlags.MaxAllowed);           

            // this is the thumbprint (got to be future proof time and time again, thats what markers are invented it),
            // instead of the darn serial which can empirically state: WILL FAIL IN SPECIFIC CIRCS.
            string thumbPrint = toHexStr(signingParams.SigningCertificateSha1Hash);


            // The last argument is false, so expired or untrusted certificates still match.
            X509Certificate2Collection certCol = store.Certificates.Find(
                X509FindType.FindByThumbprint,
                thumbPrint,
                false);
            
            // A missing certificate throws an exception, which keeps signing from going ahead
            // without a key.
            if (certCol == null || certCol.Count < 1)
            {
                throw new CryptographicException("No certificate found @[" + store.Location.ToString() + "." + store.Name + "] for the given hash value [" + thumbPrint + "]");
            }

            // we will allways use, the first provided if more exist regarding a specific SN!
            return certCol[0];
        }

        /// <summary>
        /// why can I not find predef. funcs for this? Mine is bad, find better one.
        /// </summary>
        /// <param name="bytes">Bytes to PrettyPrint</param>
        /// <returns>Hex value as STRING</returns>
        private string toHexStr(byte[] bytes)
        {
            // For example, bytes 0A 1B turn into "0A1B". A null array throws here.
            return BitConverter.ToString(bytes).Replace("-", "").ToUpper();
        }
              
    }
}
