/*
 * Wraps one ds:Signature element of a loaded XML document. The constructor reads the signer
 * certificate from KeyInfo and builds an XmlSignatureInfo, and the property getters and validation
 * all read from these. GetSignatures wraps every signature found in a document, and
 * CounterSignatures wraps the countersignatures held under one signature. The timestamp and
 * XadeXLong methods pass the instance to XmlArchiveHelper, which changes the element in place, and
 * then rebuild signatureInfo so later reads see the result. Validate runs a SignedXml
 * cryptographic check first and runs XmlSignatureValidator only when that check passes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.XmlSigning.Api
{
    /// <summary>
    /// Each instance is bound to one element whose owner document is shared. A second wrapper over
    /// the same element sees the helper's XML changes, but it keeps its own signatureInfo until
    /// that wrapper is refreshed.
    /// </summary>
    public class XmlArchiveManager
    {
        /// <summary>
        /// Owner document of the element; it is used only for its NameTable in GetDefaultNSManager.
        /// </summary>
        private XmlDocument document;
        private CertificateInfo sigCertInfo;
        private XmlElement signatureElement;
        private DateTime signingTime;
        /// <summary>
        /// Parsed view of the signature element; every method that modifies the element replaces
        /// it.
        /// </summary>
        private XmlSignatureInfo signatureInfo;

        public XmlElement SignatureElement
        {
            get { return signatureElement; }
            private set { signatureElement = value; }
        }

        public CertificateInfo SigCertInfo
        {
            get { return sigCertInfo; }
            private set { sigCertInfo = value; }
        }

        public DateTime SigningTime
        {
            // Comes from the parsed info, so it reflects the element as of the last refresh.
            get { return signatureInfo.GetSigningTime(); }
            private set { signingTime = value; }
        }

        public byte[] SignatureValue
        {
            // Read from the cached info, not from the ds:SignatureValue text at call time.
            get { return signatureInfo.SignatureValue; }
            private set { }
        }

        public List<XmlArchiveManager> CounterSignatures
        {
            get
            {
                // A new list of new wrappers is built on every get, so callers get no shared
                // instances between calls.
                var result = new List<XmlArchiveManager>();
                var nsManager = GetDefaultNSManager();
                // The path is relative to this signature, so only countersignatures directly under
                // its own UnsignedSignatureProperties are found; deeper ones need
                // CounterSignatures on the returned wrappers.
                var counterSigns = signatureElement.SelectNodes(
                    "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature", nsManager);
                if (counterSigns != null && counterSigns.Count > 0)
                {
                    foreach (var counterSing in counterSigns)
                    {
                        // If a CounterSignature holds no ds:Signature child, the "as" cast gives
                        // null and the constructor throws NullReferenceException on OwnerDocument.
                        var sigElm = ((XmlNode) counterSing).SelectSingleNode("./ds:Signature", nsManager) as XmlElement;
                        result.Add(new XmlArchiveManager(sigElm));
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Parsing happens here, so building a wrapper fails on an element that lacks a KeyInfo
        /// certificate or base64-valid certificate text.
        /// </summary>
        public XmlArchiveManager(XmlElement signatureElement)
        {
            this.signatureElement = signatureElement;
            document = signatureElement.OwnerDocument;
            initializeSignature();
        }

        private void initializeSignature()
        {
            var nsManager = GetDefaultNSManager();
            // The cast lets null through, and certElm.InnerText then throws when
            // ds:KeyInfo/ds:X509Data/ds:X509Certificate is missing. Only the first such
            // certificate is read.
            var certElm =
                (XmlElement) signatureElement.SelectSingleNode("./ds:KeyInfo/ds:X509Data/ds:X509Certificate", nsManager);
            // The base64 text of the element decodes to the raw certificate bytes that
            // CertificateInfo parses.
            sigCertInfo = new CertificateInfo(Convert.FromBase64String(certElm.InnerText));
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }

        /// <summary>
        /// Belirtilen Xml dökümanındaki imzaları bulup bir liste halinde döndürür. İmzalayanların ve sertifikaların bilgisi okunabilir.
        /// </summary>
        /// <param name="doc">İmzaları aranacak olan Xml dökümanı</param>
        /// <returns>Dökümandaki imzaları barındıran liste nesnesi</returns>
        public static List<XmlArchiveManager> GetSignatures(XmlDocument doc)
        {
            var signatures = new List<XmlArchiveManager>();
            var nsManager = new XmlNamespaceManager(doc.NameTable);
            nsManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsManager.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");
            // The double slash matches at any depth, so nested countersignatures are also
            // returned. A document with one signature holding one countersignature gives a list of
            // two.
            XmlNodeList sigNodes = doc.SelectNodes("//ds:Signature", nsManager);
            if (sigNodes != null && sigNodes.Count > 0)
            {
                foreach (XmlNode node in sigNodes)
                {
                    var sigElm = (XmlElement) node;
                    // Each wrapper parses its element at once, so a single malformed signature
                    // makes the whole call throw.
                    signatures.Add(new XmlArchiveManager(sigElm));
                }
            }
            return signatures;
        }

        /// <summary>
        /// XML imzasına SignatureTimeStamp Ekler.
        /// </summary>
        /// <param name="tsHandler"></param>
        public void AddSignatureTimeStamp(ITsHandler tsHandler)
        {
            var xmlHelper = new XmlArchiveHelper();
            // The helper receives this instance and edits signatureElement directly. Without the
            // following refresh, the cached info would still report the old timestamps and type.
            xmlHelper.AddSignatureTimeStamp(this, tsHandler);
            // bilgileri tazele
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }

        /// <summary>
        /// XML imzasına ArchiveTimeStamp Ekler.
        /// </summary>
        /// <param name="tsHandler"></param>
        public void AddArchiveTimeStamp(ITsHandler tsHandler)
        {
            var xmlHelper = new XmlArchiveHelper();
            // This works the same way as AddSignatureTimeStamp, and the refresh matters for the
            // same reason.
            xmlHelper.AddArchiveTimeStamp(this, tsHandler);
            // bilgileri tazele
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }

        /// <summary>
        /// XAdeS-C, XAdeS-X-T yada XAdeS-X-T imzasını XAdeS-X-L formatına geçirir. Signature Element Xades-T ya da Xades-C olmak zorunda!
        /// </summary>
        /// <param name="tsHandler"></param>
        /// <example>
        /// XmlArchiveManager xadesTSignature = XmlArchiveManager.GetSignatures(document)[0];
        /// xadesTSignature.XadeXLong(TsHandler);
        /// XmlElement signatureElement = xadesTSignature.SignatureElement;
        /// // Kullanıcı yeni imzaya geçti, bundan sonrasını XmlElement üzerinden halledebilirsiniz. 
        /// </example>
        public void XadeXLong(ITsHandler tsHandler)
        {
            var xmlHelper = new XmlArchiveHelper();
            // The type comes from the cached info, so it reflects the last refresh and not any
            // edits made to the element elsewhere.
            var type = signatureInfo.SignatureType;
            if (type == SignatureType.None) throw new Exception("Unknown SignatureType");
            // A BES signature first gets a signature timestamp and is then treated as EST. The
            // local type is changed without re-parsing, because signatureInfo is rebuilt only at
            // the end.
            if (type == SignatureType.BES)
            {
                xmlHelper.AddSignatureTimeStamp(this, tsHandler);
                type = SignatureType.EST;
            }
            // Here the input is either EST or started as BES; any other type, such as one that is
            // already extended, throws before the element is touched.
            if (type != SignatureType.EST)
                throw new Exception("Only Xades ya da Xades-T accepted");
            // The conversion runs after the optional timestamp, so it always works on an element
            // that carries a signature timestamp.
            xmlHelper.XadesTToXadesXL(this);
            // A single refresh picks up both the timestamp and the conversion.
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }

        /// <summary>
        /// XAdeS-C, XAdeS-X-T yada XAdeS-X-T imzasını XAdeS-X-t-1 formatına geçirir. Signature Element Xades-T ya da Xades-C olmak zorunda!
        /// </summary>
        /// <param name="tsHandler"></param>
        /// <example>
        /// XmlArchiveManager xadesTSignature = XmlArchiveManager.GetSignatures(document)[0];
        /// xadesTSignature.XadeXLong(TsHandler);
        /// XmlElement signatureElement = xadesTSignature.SignatureElement;
        /// // Kullanıcı yeni imzaya geçti, bundan sonrasını XmlElement üzerinden halledebilirsiniz. 
        /// </example>
        public void XadeXLongT1(ITsHandler tsHandler)
        {
            var xmlHelper = new XmlArchiveHelper();
            // The type checks follow XadeXLong: None throws, BES is timestamped, and any type
            // other than EST throws.
            var type = signatureInfo.SignatureType;
            if (type == SignatureType.None) throw new Exception("Unknown SignatureType");
            if (type == SignatureType.BES)
            {
                xmlHelper.AddSignatureTimeStamp(this, tsHandler);
                type = SignatureType.EST;
            }
            if (type != SignatureType.EST)
                throw new Exception("Only Xades ya da Xades-T accepted");
            // ImzaVeReferansZamanDamgasiEkle is called on the already converted element, so the
            // conversion must stay ahead of it.
            xmlHelper.XadesTToXadesXL(this);
            xmlHelper.ImzaVeReferansZamanDamgasiEkle(this,tsHandler);
            // The refresh covers all three possible edits at once.
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }

        /// <summary>
        /// XAdeS-C, XAdeS-X-T yada XAdeS-X-T imzasını XAdeS-X-T-2 formatına geçirir. Signature Element Xades-T ya da Xades-C olmak zorunda!
        /// </summary>
        /// <param name="tsHandler"></param>
        /// <example>
        /// XmlArchiveManager xadesTSignature = XmlArchiveManager.GetSignatures(document)[0];
        /// xadesTSignature.XadeXLong(TsHandler);
        /// XmlElement signatureElement = xadesTSignature.SignatureElement;
        /// // Kullanıcı yeni imzaya geçti, bundan sonrasını XmlElement üzerinden halledebilirsiniz. 
        /// </example>
        public void XadeXLongT2(ITsHandler tsHandler)
        {
            var xmlHelper = new XmlArchiveHelper();
            // The checks match XadeXLong; only the last step differs.
            var type = signatureInfo.SignatureType;
            if (type == SignatureType.None) throw new Exception("Unknown SignatureType");
            if (type == SignatureType.BES)
            {
                xmlHelper.AddSignatureTimeStamp(this, tsHandler);
                type = SignatureType.EST;
            }
            if (type != SignatureType.EST)
                throw new Exception("Only Xades ya da Xades-T accepted");
            xmlHelper.XadesTToXadesXL(this);
            // ReferansZamanDamgasiEkle runs on the converted element and receives the same
            // tsHandler used for any earlier timestamp.
            xmlHelper.ReferansZamanDamgasiEkle(this,tsHandler);
            signatureInfo = new XmlSignatureInfo(sigCertInfo, signatureElement);
        }



        /// <summary>
        /// İmzanın valid olup olmadığını yerel veya LRA bazlı olarak doğrular.
        /// </summary>
        /// <param name="provider">LRA bazlı doğrulama için ilgili Verification Provider, yerel provider için DefaultVerificationProvider kullanılabilir.</param>
        /// <example>
        /// IVerificationProvider verificationProvider = new FileBasedVerificationProvider(@"temproot.zip");
        /// var result = xmlArchiveManager.Validate(verificationProvider, config);
        /// </example>
        public Result Validate(IVerificationProvider provider, WelvirexConfig config)
        {
            // The outer result collects one inner result per stage, and its Code and Message are
            // set last.
            var result = new Result(this);

            // The cryptographic check gates everything after it, so no provider or config work
            // happens for a signature that fails it.
            var cryptResult = cryptographicVerify();
            if (cryptResult.Code == ResultCode.OK)
            {
                result.AddInnerResult(new Result(this, "Xml imzası kriptografik olarak geçerli", ResultCode.OK));
            }
            else
            {
                // kriptografik olarak geçersizse bir daha doğrulamaya çalışmaya gerek yok
                result.Code = ResultCode.ERROR;
                result.Message = "Xml imzası kriptografik olarak geçersiz!";
                // cryptResult carries a message only when CheckSignature threw. A plain false
                // result adds no inner result, and only the outer message remains.
                if (!string.IsNullOrEmpty(cryptResult.Message)) result.InnerResults.Add(cryptResult);
                return result;
            }

            // This uses the CommonName from the certificate embedded in the signature.
            result.AddInnerResult(new Result(this,
                sigCertInfo.GetSubjectName(NameType.CommonName) +
                " için xml imza doğrulamaları başlıyor...", ResultCode.OK));

            var sigValidate = new XmlSignatureValidator((SignatureInfo) signatureInfo);
            sigValidate.Config = config;
            // The validator's own result is attached whether or not it passed, so its details stay
            // visible under the outer result.
            var sigResult = sigValidate.Validate(provider);
            result.AddInnerResult(sigResult);

            // Only the validator's code decides the outcome now, because the cryptographic stage
            // has already passed.
            if (sigResult.Code != ResultCode.OK)
            {
                result.Message = "Xml imzası doğrulanamadı!";
                result.Code = ResultCode.ERROR;
                return result;
            }
            result.Message = "Xml imzası başarıyla doğrulandı";
            result.Code = ResultCode.OK;
            return result;
        }

        /// <summary>
        /// This flag is process-wide and is set only after registration on runtimes older than 5.
        /// On version 5 and later the method returns before setting it, so the version test runs on
        /// every call.
        /// </summary>
        private static bool algorithmsEnsured;

        private Result cryptographicVerify()
        {
            // The key comes from the certificate embedded in the signature itself, not from any
            // outside store.
            var certificate = new X509Certificate2(sigCertInfo.RawData);
            var nsManager = new XmlNamespaceManager(signatureElement.OwnerDocument.NameTable);
            nsManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsManager.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            // SignedXml is given the owner document so references in the signature resolve against
            // the whole document.
            var signedXml = new SignedXml(signatureElement.OwnerDocument);
            signedXml.LoadXml(signatureElement);
            // This must run before CheckSignature so that an rsa-sha256 SignatureMethod can be
            // resolved on older frameworks.
            ensureAlgorithms();
            try
            {
                // Passing true to CheckSignature checks only the signature value and references
                // against the certificate's key. Chain and trust checks are left to
                // XmlSignatureValidator.
                if (signedXml.CheckSignature(certificate, true))
                {
                    return new Result(this, ResultCode.OK);
                }
                return new Result(this, ResultCode.ERROR);
            }
            catch (Exception e)
            {
                // Any exception, such as an unresolvable algorithm or a bad reference, becomes an
                // ERROR result carrying its message.
                return new Result(this, e.Message, ResultCode.ERROR);
            }
        }

        /// <summary>
        /// A new manager with only the ds and xades prefixes is built on each call, bound to the
        /// document's NameTable.
        /// </summary>
        private XmlNamespaceManager GetDefaultNSManager()
        {
            var nsManager = new XmlNamespaceManager(document.NameTable);
            nsManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            return nsManager;
        }

        /// <summary>
        /// On runtimes older than 5, this registers RsaSha256SignatureDecription with CryptoConfig
        /// by reaching its non-public static tables DefaultNameHT and DefaultOidHT through
        /// reflection.
        /// </summary>
        private static void ensureAlgorithms()
        {
            if (algorithmsEnsured) return;
            // .NET 5 and later know rsa-sha256 themselves, and their tables no longer take the
            // description (its key type RSACryptoServiceProvider does not resolve by bare name).
            if (Environment.Version.Major >= 5) return;
            // Version strings starting with "4.0" take the typed-Dictionary branch, and other
            // versions older than 5 take the Hashtable branch. If the table type differs, the as
            // cast gives null and the ContainsKey call throws.
            if (Environment.Version.ToString().StartsWith("4.0"))
            {
                System.Collections.Generic.Dictionary<string, object> algorithms = null;
                System.Collections.Generic.Dictionary<string, string> oidAlgorithms = null;
                Type type = typeof(System.Security.Cryptography.CryptoConfig);
                algorithms =
                    type
                        .GetProperty("DefaultNameHT",
                            BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                        .GetValue(null, null) as System.Collections.Generic.Dictionary<string, object>;
                oidAlgorithms =
                    type.GetProperty("DefaultOidHT",
                        BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                        .GetValue(null, null) as System.Collections.Generic.Dictionary<string, string>;
                // The ContainsKey checks keep a repeated registration from throwing on a duplicate
                // Add.
                if (!algorithms.ContainsKey("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
                {
                    algorithms.Add("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", typeof(RsaSha256SignatureDecription));
                }
                if (!oidAlgorithms.ContainsKey(typeof(RsaSha256SignatureDecription).FullName))
                {
                    // The OID table is keyed by the description's full type name.
                    oidAlgorithms.Add(typeof(RsaSha256SignatureDecription).FullName, "1.2.840.113549.1.1.11");
                }
            }
            else
            {
                System.Collections.Hashtable algorithms = null;
                System.Collections.Hashtable oidAlgorithms = null;
                Type type = typeof(System.Security.Cryptography.CryptoConfig);
                algorithms =
                    type
                        .GetProperty("DefaultNameHT",
                            BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                        .GetValue(null, null) as System.Collections.Hashtable;
                oidAlgorithms =
                    type.GetProperty("DefaultOidHT",
                        BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty)
                        .GetValue(null, null) as System.Collections.Hashtable;
                if (!algorithms.ContainsKey("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
                {
                    algorithms.Add("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", typeof(RsaSha256SignatureDecription));
                }
                if (!oidAlgorithms.ContainsKey(typeof(RsaSha256SignatureDecription).FullName))
                {
                    oidAlgorithms.Add(typeof(RsaSha256SignatureDecription).FullName, "1.2.840.113549.1.1.11");
                }
            }

            // This is reached only after both tables hold the entries, so a failure above leaves
            // the flag false and a later call tries again.
            algorithmsEnsured = true;
        }

        /// <summary>
        /// Fills the placeholder in the signature with the given Id. It writes the signature value
        /// and replaces KeyInfo with only the certificate. Returns false when the signature
        /// element, SignatureValue or KeyInfo is missing. It is the last step of the two-step
        /// mobile signers, after calculateHash and GetUnsignedSignatureElement.
        /// </summary>
        public static bool buildXmlSignature(XmlDocument originalDoc, string signatureId, byte[] signatureValue,
            CertificateInfo certificate)
        {
            var nsManager = new XmlNamespaceManager(originalDoc.NameTable);
            nsManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsManager.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            // This matches any element whose Id attribute equals signatureId, in any namespace and
            // at any depth; only the first match is used.
            var xpath = "//*[@Id='" + signatureId + "']";

            var selectNodes = originalDoc.SelectNodes(xpath);
            if (selectNodes == null || selectNodes.Count < 1) return false;

            var signatureNode = selectNodes[0];

            // SignatureValue must be a direct ds child of the matched element.
            var sigValNodeList = signatureNode.SelectNodes("./ds:SignatureValue", nsManager);
            if (sigValNodeList == null || sigValNodeList.Count < 1) return false;

            ((XmlElement) sigValNodeList[0]).InnerText = Convert.ToBase64String(signatureValue);

            // If KeyInfo is missing, the method returns false after SignatureValue has already
            // been written, so the document is left partly changed.
            var keyInfoList = signatureNode.SelectNodes("./ds:KeyInfo", nsManager);
            if (keyInfoList == null || keyInfoList.Count < 1) return false;

            var keyInfo = (XmlElement) keyInfoList[0];

            // XmlElement.RemoveAll drops KeyInfo's attributes as well as its children, so an Id on
            // KeyInfo is lost.
            keyInfo.RemoveAll();

            var x509DataElem = originalDoc.CreateElement("X509Data", "http://www.w3.org/2000/09/xmldsig#");
            keyInfo.AppendChild(x509DataElem);
            var x509CertificateElem = originalDoc.CreateElement("X509Certificate", "http://www.w3.org/2000/09/xmldsig#");
            x509DataElem.AppendChild(x509CertificateElem);

            // The certificate is written as base64 of its raw bytes, the same form the constructor
            // decodes in initializeSignature.
            x509CertificateElem.InnerText = Convert.ToBase64String(certificate.RawData);

            return true;
        }
    }
}
