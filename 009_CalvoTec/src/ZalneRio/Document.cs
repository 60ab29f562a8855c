/*
 * Wraps a CMS SignedData structure together with its content for parsing, signing and verifying.
 * Constructors decode either an attached structure or a detached one paired with its content. If
 * the attached form cannot be parsed, the bytes are kept as unsigned plain data. Parsing adds one
 * SignatureInfo per signer, and that list is the working copy: rebuild regenerates the SignerInfos
 * from it before any encoding is produced. Signing runs through the base class's UnsafeSign.
 * UnsafeSignInit creates a SignedData for unsigned content, and UnsafeSignFinalize records the new
 * signer.
 */
using System;
using System.Collections.Generic;
using CalvoTec.TimeStamp;
using ZalneRio.BasicInterfaces;
using ZalneRio;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;
using BelmeTo.ESF;
using BelmeTo.Exceptions;

namespace ZalneRio
{
    /// <summary>
    /// CMS standartı kullanılarak bir veri parşası veya birden fazla imza içeren veri yapılarını temsil eder.
    /// </summary>
    public class Document : DocumentBase, IVerifier
    {
        /// <summary>
        /// Content bytes: the caller's bytes for detached input, the encapsulated content for
        /// attached input, or the whole input when it could not be parsed as signed data.
        /// </summary>
        byte[] pdata;
        /// <summary>
        /// Signed or Unsigned; decides whether the encoding getters return null and whether signing
        /// starts a new SignedData.
        /// </summary>
        DataType flag;

        public Document(byte[] data)
        {
            Initialize(data);
        }

        /// <summary>
        /// Data'nın İmzasını doğrulamak için kullanılır
        /// </summary>
        /// <param name="pData">imza dışındaki veri</param>
        /// <param name="detachedCms">veriden ayrık imza yapısı</param>
        public Document(byte[] pData, byte[] detachedCms)
        {
            Initialize(pData, detachedCms);
        }

        public Document(byte[] pData, byte[] detachedCms, bool forPdf)
        {
            Initialize(pData, detachedCms, true);
        }

        private void Initialize(byte[] pData, byte[] detachedCms, bool forPdf)
        {
            ContentInfo cInfo = null;

            try
            {
                cInfo = new ContentInfo();
                // Any ASN.1 decoding failure is rethrown as a general Exception with the decoder's
                // message appended.
                cInfo.Decode(detachedCms);
            }
            catch (BelmeTo.Exceptions.AsnException e)
            {
                throw new Exception("Cms yapısı çözümlenemedi." + e.Message);
            }

            // Only CMS signed-data content (OID 1.2.840.113549.1.7.2) is accepted; any other
            // content type throws.
            if (cInfo.ContentType.Value == "1.2.840.113549.1.7.2")
            {
                signedData = new SignedData();

                this.pdata = pData;

                try
                {
                    // The SignedData sits inside the ContentInfo under explicit context tag [0],
                    // so that tag is set before decoding the re-encoded content field.
                    signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
                    signedData.Decode(cInfo.Content.Encode());

                    // The signature is detached, so the caller's content is placed into the
                    // encapsulated content; each SignatureInfo then sees the signed bytes.
                    signedData.EncapContentInfo.EContent.Octet = pData;
                    signedData.EncapContentInfo.EContent.Encode();

                    flag = DataType.Signed;

                    foreach (var sinfo in signedData.SignerInfos)
                    {
                        // Each signer gets a SignatureInfo bound to the SignedData and the
                        // content, with 0 passed as the last argument for every top-level signer.
                        var signInf = new SignatureInfo(signedData, sinfo, PlainData, 0);
                        signatureInfos.Add(signInf);
                    }
                }
                catch (AsnException)
                {
                    throw new Exception("Cms yapısı çözümlenemedi.");
                }
            }
            else
                throw new Exception("Verilen yapı imzali veri yapısı değil.");

            flag = DataType.Signed;
        }

        private void Initialize(byte[] pData, byte[] detachedCms)
        {
            ContentInfo cInfo = null;

            try
            {
                cInfo = new ContentInfo();
                cInfo.Decode(detachedCms);
            }
            catch (BelmeTo.Exceptions.AsnException e)
            {
                throw new Exception("Cms yapısı çözümlenemedi." + e.Message);
            }

            if (cInfo.ContentType.Value == "1.2.840.113549.1.7.2")
            {
                signedData = new SignedData();

                this.pdata = pData;

                try
                {
                    signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
                    signedData.Decode(cInfo.Content.Encode());

                    signedData.EncapContentInfo.EContent.Octet = pData;
                    signedData.EncapContentInfo.EContent.Encode();

                    flag = DataType.Signed;

                    foreach (var sinfo in signedData.SignerInfos)
                    {
                        var signInf = new SignatureInfo(signedData, sinfo, PlainData, 0);
                        signatureInfos.Add(signInf);
                    }
                }
                catch (AsnException)
                {
                    throw new Exception("Cms yapısı çözümlenemedi.");
                }
            }
            else
                throw new Exception("Verilen yapı imzali veri yapısı değil.");

            flag = DataType.Signed;
        }

        public Document(String pDataBase64, String detachedSignedDataBase64)
        {
            try
            {
                // Invalid Base64 in either argument makes Convert.FromBase64String throw a
                // FormatException, which propagates unchanged.
                byte[] pData = Convert.FromBase64String(pDataBase64);
                byte[] detachedCms = Convert.FromBase64String(detachedSignedDataBase64);

                Initialize(pData, detachedCms);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries to read the bytes as an attached CMS signed-data ContentInfo; any failure,
        /// including a different content type, leaves the document unsigned with the whole input as
        /// its content.
        /// </summary>
        void Initialize(byte[] pdata)
        {
            try
            {
                ContentInfo cInfo = null;

                cInfo = new ContentInfo();
                cInfo.Decode(pdata);

                if (cInfo.ContentType.Value == "1.2.840.113549.1.7.2")
                {
                    signedData = new SignedData();

                    try
                    {
                        signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
                        signedData.Decode(cInfo.Content.Encode());

                        flag = DataType.Signed;

                        // The plain data is taken from the content embedded inside the structure
                        // rather than from the input bytes.
                        this.pdata = signedData.EncapContentInfo.EContent.Octet;

                        foreach (var sinfo in signedData.SignerInfos)
                        {
                            SignatureInfo signInf = new SignatureInfo(signedData, sinfo, PlainData, 0);
                            signatureInfos.Add(signInf);
                        }
                        // Success returns here, so reaching the reset below means parsing failed
                        // somewhere.
                        return;
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            // Clears partial state from a failed parse, including any SignatureInfos added before
            // the failure.
            signedData = null;
            signatureInfos.Clear();
            flag = DataType.Unsigned;

            this.pdata = pdata;
        }

        public Document(String base64Data)
        {
            try
            {
                byte[] data = Convert.FromBase64String(base64Data);

                Initialize(data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Veri parçası değeri
        /// </summary>
        public byte[] PlainData
        {
            get { return this.pdata; }
        }

        /// <summary>
        /// Veri parçası değerinin base64 halini verir
        /// </summary>
        public String PlainDataAsBase64
        {
            get
            {
                return Convert.ToBase64String(PlainData);
            }
        }

        public String SignedDataAsBase64
        {
            get
            {
                return Convert.ToBase64String(SignedData);
            }
        }

        public String DetachedSignedDataAsBase64
        {
            get
            {
                return Convert.ToBase64String(DetachedSignedData);
            }
        }

        public Byte[] SignedData
        {
            get
            {
                // An unsigned document has no structure to encode, so null is returned.
                if (flag == DataType.Unsigned)
                    return null;

                // SignerInfos are regenerated from the SignatureInfo list so that changes made
                // through it reach the output.
                rebuild();

                // Re-applies explicit tag [0] before the SignedData is encoded into the
                // ContentInfo content field.
                signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
                ContentInfo cInfo = new ContentInfo();
                cInfo.ContentType.Value = "1.2.840.113549.1.7.2";
                cInfo.Content.Decode(signedData.Encode());
                return cInfo.Encode();
            }
        }

        public Byte[] DetachedSignedData
        {
            get
            {
                if (flag == DataType.Unsigned)
                    return null;

                rebuild();

                ContentInfo cInfo = new ContentInfo();
                cInfo.ContentType.Value = "1.2.840.113549.1.7.2";
                // A decoded copy is used so that clearing its content leaves the live SignedData
                // unchanged; the live one still carries the plain data for SignedData and for
                // further signing.
                SignedData signedDataCopy = new SignedData();
                signedDataCopy.SetExplicitTagged(AsnClass.ContextSpecific, 0);
                signedDataCopy.Decode(signedData.Encode());
                signedDataCopy.EncapContentInfo.EContent.Octet = null;
                cInfo.Content.Decode(signedDataCopy.Encode());
                return cInfo.Encode();
            }
        }

        public List<CertificateInfo> Certificates
        {
            get
            {
                List<CertificateInfo> certificatesList = new List<CertificateInfo>();
                // One CertificateInfo per entry in the SignedData certificate set, each built from
                // that entry's encoding.
                for (int i = 0; i < signedData.Certificates.Count; i++)
                {
                    certificatesList.Add(new CertificateInfo(signedData.Certificates[i].Encode()));
                }
                return certificatesList;
            }
        }

        /// <summary>
        /// İmza bilgisini verilen imzanın değeri üzerinden bulur ve kaldırır.
        /// </summary>
        /// <param name="signatureValue">Silinmesi istenilen imza değeri</param>
        protected override void removeSignature(byte[] signatureValue)
        {
            // Finds the signer whose signature octets equal the given value, then the matching
            // SignatureInfo, then that signer's certificate in the certificate set. The signer and
            // the SignatureInfo are removed together. The certificate is removed only if no other
            // SignatureInfo uses it. If no match or no certificate is found, nothing changes.
            for (int signerCount = 0; signerCount < signedData.SignerInfos.Count; signerCount++)
            {
                if (Utils.AreEqual(signedData.SignerInfos[signerCount].Signature.Octet, signatureValue))
                {
                    for (int sigCount = 0; sigCount < signatureInfos.Count; sigCount++)
                    {
                        if (Utils.AreEqual(signatureInfos[sigCount].SignatureValue, signatureValue))
                        {
                            byte[] certificateRawData = signatureInfos[sigCount].Certificate.RawData;
                            for (int certCount = 0; certCount < signedData.Certificates.Count; certCount++)
                            {
                                if (Utils.AreEqual(certificateRawData, signedData.Certificates[certCount].Value.Encode()))
                                {
                                    // Checks the other SignatureInfos cyclically, starting after
                                    // sigCount; with 3 entries and sigCount 2 it checks indexes 0
                                    // and 1. Finding the same certificate there means the
                                    // certificate must stay.
                                    for (int i = 1; i < signatureInfos.Count; ++i)
                                        if (Utils.AreEqual(certificateRawData, signatureInfos[(sigCount + i) % signatureInfos.Count].Certificate.RawData))
                                        {
                                            signedData.SignerInfos.RemoveAt(signerCount);
                                            signatureInfos.RemoveAt(sigCount);
                                            return;
                                        }

                                    signedData.SignerInfos.RemoveAt(signerCount);
                                    signatureInfos.RemoveAt(sigCount);
                                    signedData.Certificates.RemoveAt(certCount);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void rebuild()
        {
            // Clears the SignerInfos and re-adds one per SignatureInfo, decoded from that entry's
            // current encoding, so their order follows signatureInfos.
            signedData.SignerInfos.Clear();

            SignerInfo sInfo = null;

            foreach (var sigInfo in signatureInfos)
            {
                sInfo = new SignerInfo();
                sInfo.Decode(sigInfo.GetEncodedSignerInfo());
                signedData.SignerInfos.Add(sInfo);
            }
        }

        protected override void UnsafeSignInit()
        {
            // Only an unsigned document gets a new SignedData: version 1, content type id-data,
            // and the plain data embedded. A signed document keeps its existing structure and
            // signers.
            if (flag == DataType.Unsigned)
            {
                signedData = new SignedData();
                signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);

                signedData.Version.Value = 1;
                signedData.EncapContentInfo.EContent.Octet = pdata;
                signedData.EncapContentInfo.EContentType.Value = "1.2.840.113549.1.7.1";
            }
        }

        protected override void UnsafeSignFinalize(SignerInfo sinfo)
        {
            // Records the finished signer and marks the document signed, which enables the
            // encoding getters.
            signatureInfos.Add(new SignatureInfo(signedData, sinfo, PlainData, 0));
            flag = DataType.Signed;
        }

        protected override byte[] Message
        {
            get { return pdata; }
        }

        public bool IsSigned
        {
            get
            {
                return flag == DataType.Signed;
            }
        }

        protected override void ContentTypeAddingProcess(List<Pkcs9Attribute> attrs)
        {
            // The content type is copied from the encapsulated content type, so signedData must
            // already exist, as it does after parsing or UnsafeSignInit.
            ContentTypeAttr ctattr = new ContentTypeAttr();
            ctattr.Type = signedData.EncapContentInfo.EContentType.Value;
            attrs.Add(ctattr);
        }

        /// <summary>
        /// Verilen Veri yapısını CAdesBes seviyesnde imzalar
        /// </summary>
        /// <param name="signatureProvider">İmzalamada kullanılacak imza sağlayıcı</param>
        public void Sign(ISignatureProvider signatureProvider, List<Pkcs9Attribute> signedAttrs)
        {
            // An unsigned document gets its first signature directly. A signed one is walked with
            // findForSign, and each returned node is signed with the same provider and attributes.
            if (!IsSigned)
                UnsafeSign(signatureProvider, signedAttrs);
            else
                SignDocBaseList(findForSign(this), signatureProvider, signedAttrs);
        }

        void SignDocBaseList(List<DocumentBase> docs, ISignatureProvider signatureProvider, List<Pkcs9Attribute> signedAttrs)
        {
            foreach (var docBase in docs)
                docBase.UnsafeSign(signatureProvider, signedAttrs);
        }

        /// <summary>
        /// Collects every node that has no signatures by descending through all SignatureInfos; a
        /// document with signers A (not counter-signed) and B (counter-signed by C) yields A and C.
        /// </summary>
        List<DocumentBase> findForSignOver(DocumentBase parent)
        {
            List<DocumentBase> ret = new List<DocumentBase>();
            if (parent.SignatureInfos.Count == 0)
                ret.Add(parent);
            else
                foreach (var sinf in parent.SignatureInfos)
                    ret.AddRange(findForSignOver(sinf));
            return ret;
        }

        /// <summary>
        /// Returns each node with at least one direct signature that has no counter-signatures,
        /// adding it only once, and recurses into signatures that do have them. For a document with
        /// signers A (none below) and B (counter-signed by C), the result is the document and B.
        /// Signing then adds a parallel signature to the document and a counter-signature on B.
        /// </summary>
        List<DocumentBase> findForSign(DocumentBase parent)
        {
            List<DocumentBase> ret = new List<DocumentBase>();
            bool okeyToAdd = false;
            foreach (var sinf in parent.SignatureInfos)
            {
                if (sinf.SignatureInfos.Count == 0)
                {
                    if (!okeyToAdd)
                    {
                        okeyToAdd = true;
                        ret.Add(parent);
                    }
                }
                else
                    ret.AddRange(findForSign(sinf));
            }

            return ret;
        }


        /// <summary>
        /// İmzaları doğrular.
        /// </summary>
        /// <returns>doğrulamadaki başarı durumu</returns>
        public Result Verify(IVerificationProvider provider)
        {
            // Starts as Success and adds each SignatureInfo's own result as an inner result; the
            // final message is chosen from result.Code after all of them are added.
            Result result = new Result(this, ResultCode.Success);

            if (IsSigned == false)
                return ResultReturner.ReturnFailed(result, "Veri imzalı değil", ResultCode.Error);

            foreach (SignatureInfo si in signatureInfos)
            {
                result.AddInnerResult(si.Verify(provider));
            }

            if (result.Code == ResultCode.Success)
            {
                result.Message = "İmza yapısı geçerli.";
            }
            else
            {
                result.Message = "İmza yapısı geçerli değil!";
            }

            return result;
        }
    }
}
