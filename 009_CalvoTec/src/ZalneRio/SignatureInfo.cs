/*
 * Wraps one CMS SignerInfo inside its SignedData and exposes what verification and level changes
 * need: the signer certificate found through the signer identifier, the time-stamp tokens held in
 * signed and unsigned attributes, the counter-signatures nested under this signer, and a CAdES
 * level worked out from which attributes are present. The constructor builds the whole tree at
 * once. It resolves the certificate, decodes each counter-signature into a child one level deeper
 * whose signed data is this signer's signature value, and loads time stamps, computing
 * archive-stamp inputs in serial-number order. Edits go to the cached lists (timeStamps,
 * signatureInfos) and reach the ASN.1 SignerInfo only through buildSignerInfo, which
 * GetEncodedSignerInfo and AddTimeStampAttribute call. Verify checks content type, then message
 * digest, then the signature over the signed attributes, and returns early once the accumulated
 * code is no longer SUCCESS.
 */
using System;
using System.Collections.Generic;
using BelmeTo;
using BelmeTo.CMS;
using ZalneRio.BasicInterfaces;
using CalvoTec;
using CalvoTec.Archive;

namespace ZalneRio
{
    /// <summary>
    /// Provides information and capabilities related to a Signature.
    /// </summary>
    public class SignatureInfo : DocumentBase, IVerifier
    {
        #region Fields

        /// <summary>
        /// Nesting depth: 0 for a signer of the SignedData, parent level + 1 for each
        /// counter-signature. CheckContent and SignatureType use it to decide whether a
        /// content-type attribute is required (level 0) or must be absent.
        /// </summary>
        protected int level;
        /// <summary>
        /// Bytes this signature covers. For a counter-signature the constructor and
        /// UnsafeSignFinalize pass the parent's signature value, and getDataDigest hashes these
        /// bytes unless PDataDigest is set.
        /// </summary>
        protected byte[] pDataBytes;
        /// <summary>
        /// Precomputed digest. When it is non-null, getDataDigest returns it instead of hashing
        /// pDataBytes, so the message-digest check in CheckDigest compares against this value.
        /// </summary>
        protected byte[] pDataDigest;
        protected SignerInfo signerInfo;
        protected CertificateInfo certificate;
        protected List<TimeStampValues> timeStamps;
        /// <summary>
        /// Set only by the five-argument constructor or SetSigningTime. When present,
        /// GetSigningTime returns it before looking at any time stamp or attribute.
        /// </summary>
        protected DateTime? signingTime;
        /// <summary>
        /// Optional override for GetControlTime. While it is null, the control time is the signing
        /// time.
        /// </summary>
        protected DateTime? controlTime;

        #endregion Fields

        #region Properties

        /// <summary>
        /// When true, SignatureType keeps evaluating the higher levels even without an attribute of
        /// OID ...2.14. Otherwise it stops at BES.
        /// </summary>
        private bool isTimeStampSignatureInfo;

        /// <summary>
        /// Imzamiz bir Zaman Damgası ise True olur.
        /// </summary>
        public bool IsTimeStampSignatureInfo
        {
            get { return this.isTimeStampSignatureInfo; }
            internal set
            {
                isTimeStampSignatureInfo = true;
            }
        }

        #endregion Properties

        protected SignatureInfo()
            : base()
        {
        }

        internal virtual Int32 Level
        {
            get { return this.level; }
        }

        internal virtual byte[] PDataBytes
        {
            get { return this.pDataBytes; }
        }

        /// <summary>
        /// Imzalanan verinin ozetini beklemek ve almak icin kullanilabilir ozelliktir. 
        /// </summary>
        public virtual byte[] PDataDigest
        {
            get { return pDataDigest; }
            set { pDataDigest = value; }
        }

        /// <summary>
        /// Returns the CertificateInfo object associated with this signature
        /// </summary>
        public virtual CertificateInfo Certificate
        {
            get
            {
                return certificate;
            }
        }

        /// <summary>
        /// Imzalama zamani niteliginin degerini kapsuller
        /// </summary>
        public virtual DateTime SigningTimeAttrValue
        {
            // Reads only the signed signing-time attribute, with no fallback to time stamps. It
            // throws when the attribute is missing, and also when the attribute has other than
            // exactly one value, because HasSigningTimeAttribute rejects that case.
            get
            {
                DateTime? signingTime = getSigningTimeAttrValue();
                if (signingTime == null || !signingTime.HasValue)
                {
                    throw new Exception("Signing time attibute is not present!");
                }
                else
                    return signingTime.Value;
            }
        }

        /// <summary>
        /// Imzamiz signing-time niteligine sahipse 'true' aksi halde 'false' olur.
        /// Baska bir ifadeyle imzamiz CAdES-EPES'e uygunsa true olur.
        /// </summary>
        public virtual Boolean HasSigningTimeAttribute
        {
            get
            {
                // The attribute counts as present only with exactly one value. Zero or two values
                // give false, and getSigningTimeAttrValue then returns null.
                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.5");
                return attr != null && attr.Values.Count == 1;
            }
        }

        /// <summary>
        /// Returns the first stamp in load order, not the earliest by time. initTimeStamps loads
        /// the signed content time stamp (OID ...2.20) before the unsigned ones, so that stamp
        /// comes first when it exists. Returns null when no stamp loaded.
        /// </summary>
        public virtual TimeStampValues TimeStamp
        {
            get
            {
                if (timeStamps.Count > 0)
                {
                    return timeStamps[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets all the timestamps on the signature
        /// </summary>
        public virtual List<TimeStampValues> TimeStamps
        {
            get
            {
                return timeStamps;
            }
        }

        /// <summary>
        /// With no signed attributes the signature covers pDataBytes directly. Otherwise each
        /// attribute is copied into a standalone SignedAttributes object and that object's encoding
        /// is what gets verified. Verify rejects an empty attribute set earlier, so only the second
        /// branch is reached from Verify.
        /// </summary>
        private byte[] GetSignedBytes()
        {
            if (signerInfo.SignedAttrs.Count == 0)
                return pDataBytes;
            SignedAttributes signedAttrs = new SignedAttributes();

            for (Int32 i = 0; i < signerInfo.SignedAttrs.Count; i++)
                signedAttrs.Add(signerInfo.SignedAttrs[i]);

            return signedAttrs.Encode();
        }

        /// <summary>
        /// Picks the lookup by which choice the signer identifier holds. Any other choice returns
        /// null, and Verify then fails with a missing-certificate result.
        /// </summary>
        private CertificateInfo GetCertificateBySid()
        {
            SignerIdentifierType type = signerInfo.Sid.Type;

            switch (type)
            {
                case SignerIdentifierType.issuerAndSerialNumber:
                    IssuerAndSerialNumber issSer = (IssuerAndSerialNumber)signerInfo.Sid.Value;
                    return GetCertificate(issSer);

                case SignerIdentifierType.subjectKeyIdentifier:
                    Asn1.X509.SubjectKeyIdentifier ski = (Asn1.X509.SubjectKeyIdentifier)signerInfo.Sid.Value;
                    return GetCertificate(ski);

                default:
                    return null;
            }
        }

        private CertificateInfo GetCertificate(Asn1.X509.SubjectKeyIdentifier ski)
        {

            if (signerInfo.Version.Value < 3)
                throw new Exception("hatalı versiyon değeri");

            if (this.signedData.Version.Value < 3)
                throw new Exception("hatalı versiyon değeri");

            foreach (CertificateChoices cc in this.signedData.Certificates)
            {
                Asn1.X509.Certificate cert = (Asn1.X509.Certificate)cc.Value;
                Asn1.X509.Extension ext = null;
                if ((ext = Asn1.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.14")) != null)
                {
                    Asn1.X509.SubjectKeyIdentifier ski2 = new Asn1.X509.SubjectKeyIdentifier();
                    ski2.Decode(ext.ExtnValue.Octet);
                    if (Utils.AreEqual(ski.Octet, ski2.Octet))
                        return new CertificateInfo(cert);
                }
            }
            return null;
        }

        /// <summary>
        /// A certificate matches when both its encoded issuer name and its serial-number octets
        /// equal the identifier's. The first match in SignedData.Certificates is returned, or null
        /// when none matches.
        /// </summary>
        private CertificateInfo GetCertificate(IssuerAndSerialNumber issSer)
        {
            foreach (CertificateChoices cc in this.signedData.Certificates)
            {
                Asn1.X509.Certificate cert = (Asn1.X509.Certificate)cc.Value;
                if (Utils.AreEqual(cert.TbsCertificate.Issuer.Encode(), issSer.Issuer.Encode()) && 
                    Utils.AreEqual(cert.TbsCertificate.SerialNumber.OctetString, issSer.SerialNumber.OctetString))
                    return new CertificateInfo(cert);
            }
            return null;
        }

        #region Signing

        /// <summary>
        /// Adds a counter-signature over this signature through the base signing flow. Message
        /// supplies the bytes that get signed, and UnsafeSignFinalize stores the result as a child.
        /// </summary>
        public void SignOver(ISignatureProvider signatureProvider, List<Pkcs9Attribute> signedAttrs)
        {
            UnsafeSign(signatureProvider, signedAttrs);
        }

        protected override void UnsafeSignInit()
        {
        }

        protected override void UnsafeSignFinalize(SignerInfo sinfo)
        {
            // The child is built over this signer's signature value at level + 1, the same way the
            // constructor builds decoded children. It exists only in signatureInfos until
            // buildSignerInfo writes the counter-signature attribute.
            signatureInfos.Add(new SignatureInfo(signedData, sinfo, signerInfo.Signature.Octet, level + 1));
        }

        /// <summary>
        /// The data a counter-signature signs is this signer's signature value, so SignatureValue
        /// and Message always return the same bytes.
        /// </summary>
        protected override byte[] Message
        {
            get { return signerInfo.Signature.Octet; }
        }

        public virtual byte[] SignatureValue
        {
            get
            {
                return Message;
            }
        }

        #endregion Signing

        #region Base

        /// <summary>
        /// Counter-signatures carry no content-type attribute, which matches CheckContent's rule
        /// that a signature above level 0 fails if it has one.
        /// </summary>
        protected override void ContentTypeAddingProcess(List<Pkcs9Attribute> attrs)
        {
            //Imzalama icin content type eklenmesine gerek yoktur.
        }

        #endregion Base

        #region Constructors

        /// <summary>
        /// Same as the four-argument constructor, but the stored signing time is only assigned
        /// after the chained constructor has already loaded time stamps.
        /// </summary>
        internal SignatureInfo(SignedData signedData, SignerInfo sinfo, byte[] pDataBytes, Int32 level, DateTime signingTime)
            : this(signedData, sinfo, pDataBytes, level)
        {
            this.signingTime = signingTime;
        }

        /// <summary>
        /// The fields are assigned in an order that matters: signedData and signerInfo must be set
        /// before GetCertificateBySid reads them, and timeStamps must exist before initTimeStamps
        /// fills it. signatureInfos comes from the base class and is used here without being
        /// created.
        /// </summary>
        internal SignatureInfo(SignedData signedData, SignerInfo sinfo, byte[] pDataBytes, Int32 level)
        {
            this.level = level;
            this.signedData = signedData;
            this.signerInfo = sinfo;
            this.pDataBytes = pDataBytes;
            this.certificate = GetCertificateBySid();
            this.timeStamps = new List<TimeStampValues>();

            // Values of the attribute with OID 1.2.840.113549.1.9.6 are decoded below as
            // SignerInfo structures, meaning counter-signatures.
            BelmeTo.X509.Attribute unsignedAttrCS =
                Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.6");
            
            if (unsignedAttrCS != null)
            {
                SignerInfo childSignerInfo = null;

                foreach (AsnOpenType childSignerInfoAsn in unsignedAttrCS.Values)
                {
                    // Each value decodes into a child object, which recursively decodes its own
                    // children, so the whole counter-signature tree exists once the top object is
                    // built. A value that throws while decoding or building is skipped and its
                    // siblings still load.
                    try
                    {
                        childSignerInfo = new SignerInfo();
                        childSignerInfo.Decode(childSignerInfoAsn.Encode());
                        signatureInfos.Add(new SignatureInfo(signedData, childSignerInfo, this.signerInfo.Signature.Octet, level + 1));
                    }
                    catch
                    {
                    }
                }
            }

            // Runs last because the data-to-be-stamped callbacks and ArchiveManager read this
            // object's signerInfo, signedData and children, which are all in place by now.
            initTimeStamps();
        }

        #endregion Constructors

        #region Counter-signatures

        /// <summary>
        /// Depth-first search by signature value. A match among the direct children is removed
        /// through this object's removeSignature. A match that has its own counter-signatures
        /// throws InvalidOperationException instead. Otherwise each child searches its own subtree.
        /// Returns false when nothing matches.
        /// </summary>
        public Boolean RemoveCounterSignature(byte[] signatureValue)
        {
            if (signatureInfos == null || signatureInfos.Count == 0)
                return false;

            foreach (SignatureInfo signInfo in signatureInfos)
            {
                if (Utils.AreEqual(signInfo.SignatureValue, signatureValue))
                {
                    if (signInfo.SignatureInfos != null && signInfo.SignatureInfos.Count > 0)
                        throw new InvalidOperationException("Silinmesi istenen imza üzerinde seri imzalar bulunduğundan imza silinemiyor!");
                    else //silinmesi istenen seri imzamiz 
                    {
                        // Returning straight after removeSignature changes signatureInfos means
                        // the foreach never advances over the modified list.
                        removeSignature(signatureValue);
                        return true;
                    }
                }
                else //silinmesi istenen ben degilim, seri imzalarimdan birisinde silinmesi istenen var mi ?
                {
                    if (signInfo.RemoveCounterSignature(signatureValue))
                        return true;
                }
            }
            return false;
        }

        #endregion Counter-signatures

        #region TS/LT_TM/LTA Conversions

        /// <summary>
        /// Writes each OCSP response and then each CRL from the revocation-values attribute to
        /// numbered files. One counter runs across both loops, so two OCSP responses and one CRL
        /// give the suffixes 1, 2 and 3.
        /// </summary>
        public void FixArchive()
        {
            int counter = 0;
            foreach (Asn1.X509.BasicOCSPResponse ocsp in this.OcspValues)
                System.IO.File.WriteAllBytes(@"D:\test\obsalia\fix\ocsp_" + (++counter) + ".dat", ocsp.Encode());

            foreach (Asn1.X509.CertificateList crl in this.CrlValues)
                System.IO.File.WriteAllBytes(@"D:\test\obsalia\fix\crl_" + (++counter) + ".dat", crl.Encode());
        }

        /// <summary>
        /// Steps back toward EST. It drops the in-memory stamps of type CAdES_X_T1 and the unsigned
        /// reference and value attributes. The stamp attribute itself changes only when
        /// buildSignerInfo later rewrites the stamp attributes from a non-empty list.
        /// </summary>
        public void CAdESXLongToEST()
        {
            //2006/C (ess-signing-certificate-v2) önemli değil. zaten T-Damgasindan alinan bir anlam var. sertifika kontrolu zaten timestampın icinde var.

            //T1 damgalarını siliyoruz.
            for (int i = 0; i < this.TimeStamps.Count; i++)
            {
                // The i-- after RemoveAt makes the element that shifted into slot i get checked
                // next. For [T1, T1, Sig], index 0 is removed twice and Sig is kept.
                if (this.TimeStamps[i].TimeStamp.Type == CalvoTec.TimeStamp.TimeStampType.CAdES_X_T1)
                    this.TimeStamps.RemoveAt(i--);
            }

            //oid'ler sıralanmamış. sonuc dogru olmali - sorun yok.
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.21");   //17/AA 2006/F referanslar
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.23");   //20/EA  2006/H kendi sertifikam
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.22");   //19/DA 2006/G CRL
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.24");   //21/EA 2006/I OCSP
        }

        /// <summary>
        /// Unlike CAdESXLongToEST, this also removes the unsigned attributes with OID ...2.25
        /// directly, so the change does not depend on buildSignerInfo.
        /// </summary>
        public void CAdEST1ToEST()
        {
            //2006/C ve 2007/H damgalari önemsiz.

            //CAdES-T1 Damgası'nin silinmesi
            this.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.25");
            for (int i = 0; i < this.TimeStamps.Count; i++)
            {
                if (this.TimeStamps[i].TimeStamp.Type == CalvoTec.TimeStamp.TimeStampType.CAdES_X_T1)
                    this.TimeStamps.RemoveAt(i--);
            }

            //sıralamalar önemli değil
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.21"); // 17 AA 2006/F referanslar
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.23"); // 23 EA 2006/H sertifika
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.22"); // 18 DA 2006/G crl
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.24"); // 19 EA 2006/I ocsp
        }

        /// <summary>
        /// Steps back to BES. It removes the ...2.14 attributes, empties the whole stamp list
        /// including any content time stamp, and removes the reference and value attributes. With
        /// the list empty, buildSignerInfo skips its stamp rewrite, so the unsigned stamp
        /// attributes with other OIDs stay as they are.
        /// </summary>
        public void CAdESXLongToBES()
        {
            // CAdES_BES imzasına geri döneceği için silme sırası "ÖNEMSİZ"
            
            // 2007 F - 32 AA
            // 2007. nitelikli zaman damgası silindiğinden, geriye kalan zaman damgaları tekrar setlendi. :D
            this.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.14");

            // Because ts-- follows every RemoveAt, index 0 is removed again and again until the
            // list is empty.
            for (int ts = 0; ts < this.TimeStamps.Count; ts++)
                this.TimeStamps.RemoveAt(ts--); // 34 AA - 35 AA - 33 AA - 26 A nitelikli zaman damgalarının silinmesi

            // sıralamalar önemli değil
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.21"); // 17 AA 2006/F referanslar
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.23"); // 23 EA 2006/H sertifika
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.22"); // 18 DA 2006/G crl
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.24"); // 19 EA 2006/I ocsp
            RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.14"); // 32 AA 2007/F sonra tekrar geldi ve bu kısım gerekli hale geliyor.
        }

        /// <summary>
        /// Removes the ...2.14 attributes and clears the in-memory stamp list. No reference or
        /// value attributes are touched.
        /// </summary>
        public void CAdESESTToBES()
        {
            //CAdES-X/T Damgalarinin Silinmesi
            this.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.14");  // 32 AA

            //2007. nitelikli zaman damgası silindiğinden, geriye kalan zaman damgaları tekrar setlendi. :D
            for (int ts = 0; ts < this.TimeStamps.Count; ts++)
                this.TimeStamps.RemoveAt(ts--); // 34 AA sonra tekrar geliyor !

            this.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.14"); // 32 AA 2007/F
        }

        #endregion TS/LT_TM/LTA Conversions

        #region Removing

        /// <summary>
        /// Locates the counter-signature value in the attribute by decoding each one and comparing
        /// signature octets, then finds the matching child in signatureInfos. The attribute value
        /// and the child are removed only when the child's certificate is found in
        /// SignedData.Certificates.
        /// </summary>
        protected override void removeSignature(byte[] signatureValue)
        {
            Asn1.X509.Attribute unsignedAttrCS =
                Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.6");

            for (int i = 0; i < unsignedAttrCS.Values.Count; i++)
            {
                SignerInfo childSignerInfo = new SignerInfo();
                childSignerInfo.Decode(unsignedAttrCS.Values[i].Encode());
                if (Utils.AreEqual(childSignerInfo.Signature.Octet, signatureValue))
                {
                    for (int j = 0; j < signatureInfos.Count; j++)
                    {
                        if (Utils.AreEqual(signatureInfos[j].SignatureValue, signatureValue))
                        {
                            byte[] certBuf = signatureInfos[j].Certificate.RawData;

                            for (int k = 0; k < this.signedData.Certificates.Count; k++)
                            {
                                if (Utils.AreEqual(certBuf, this.signedData.Certificates[k].Value.Encode()))
                                {
                                    // The certificate is removed from SignedData only when no
                                    // later child (index greater than j) has the same certificate.
                                    // With children [A(cert X), B(cert X)], removing A keeps X,
                                    // while removing B afterwards deletes X.
                                    for (int l = j + 1; l < signatureInfos.Count; l++)
                                    {
                                        if (Utils.AreEqual(certBuf, signatureInfos[l].Certificate.RawData))
                                        {
                                            unsignedAttrCS.Values.RemoveAt(i);
                                            signatureInfos.RemoveAt(j);
                                            return;
                                        }
                                    }
                                    unsignedAttrCS.Values.RemoveAt(i);
                                    signatureInfos.RemoveAt(j);
                                    signedData.Certificates.RemoveAt(k);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Removing

        /// <summary>
        /// Replaces the stored signing time that GetSigningTime prefers over every time stamp.
        /// </summary>
        internal void SetSigningTime(DateTime signingTime)
        {
            this.signingTime = signingTime;   //initTimeStamps yapilmadan set edilmeli
        }

        /// <summary>
        /// Works through the stamps in ascending serial-number order. Only stamps of type Archive
        /// get their data-to-be-stamped replaced with the value ArchiveManager computes from this
        /// object and that stamp.
        /// </summary>
        private void initArchiveTsVals()
        {
            List<int> indices = getSortedIndices();
            foreach(int i in indices)
            {
                if (timeStamps[i].TimeStamp.Type == CalvoTec.TimeStamp.TimeStampType.Archive)
                {
                    TimeStampValues tsV = timeStamps[i];
                    tsV.SetDataToBeTimeStamped(ArchiveManager.DefaultInstance.GetTimeStampDataForArcihveValidation(this, tsV));
                }
            }
        }

        /// <summary>
        /// Returns list positions ordered by serial number. For serials [30, 10, 20], the map is
        /// {30:0, 10:1, 20:2}, the sorted serials are [10, 20, 30], and the result is [1, 2, 0].
        /// Two stamps with the same serial make Dictionary.Add throw, and that exception leaves the
        /// constructor.
        /// </summary>
        private List<int> getSortedIndices()
        {
            Dictionary<Int64, int> dict = new Dictionary<long, int>();
            List<Int64> list2 = new List<long>();
            List<int> list = new List<int>();
            int i = 0;
            foreach (TimeStampValues tsV in timeStamps)
            {
                dict.Add(Convert.ToInt64(tsV.SerialNumber), i++);
                list2.Add(Convert.ToInt64(tsV.SerialNumber));
            }
            list2.Sort();
            foreach(Int64 l in list2)
            {
                list.Add(dict[l]);
            }
            return list;
        }

        /// <summary>
        /// Load order sets the order of timeStamps: the signed content time stamp first, then the
        /// unsigned stamps grouped by OID. Archive inputs are computed only after all stamps are
        /// present.
        /// </summary>
        private void initTimeStamps()
        {
            initContentTimeStamp("1.2.840.113549.1.9.16.2.20");
            initTimeStamps("1.2.840.113549.1.9.16.2.14");
            initTimeStamps("1.2.840.113549.1.9.16.2.25");
            initTimeStamps("1.2.840.113549.1.9.16.2.26");
            initTimeStamps("1.2.840.113549.1.9.16.2.27");
            initTimeStamps("1.2.840.113549.1.9.16.2.48");
            initArchiveTsVals();
        }

        /// <summary>
        /// Reads only the first signed attribute with this OID, but every value in it. Each value
        /// becomes a stamp whose data is the encapsulated content.
        /// </summary>
        private void initContentTimeStamp(String oid)
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute(oid);
            if (attr == null)
                return;

            BelmeTo.X509.TimeStampToken tst = null;
            byte[] dTbs = null;
            foreach (AsnOpenType attrValAsn in attr.Values)
            {
                try
                {
                    // If decoding, computing the data or building the entry throws, that value is
                    // skipped and no stamp is added for it.
                    tst = new BelmeTo.X509.TimeStampToken();
                    tst.Decode(attrValAsn.Encode());
                    dTbs = getDataToBeTimestamped(oid);
                    timeStamps.Add(new TimeStampValues(tst, dTbs, Utils.GetTimeStampType(oid)));
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads every unsigned attribute with the OID, since several stamp attributes of one kind
        /// can coexist. A value that fails to decode is skipped without failing this signer.
        /// </summary>
        private void initTimeStamps(String oid)
        {
            foreach (BelmeTo.X509.Attribute attr in Asn1.Utils.GetAttributesByOid(signerInfo.UnsignedAttrs, oid))
            {
                BelmeTo.X509.TimeStampToken tst = null;
                byte[] dTbs = null;
                foreach (AsnOpenType attrValAsn in attr.Values)
                {
                    try
                    {
                        tst = new BelmeTo.X509.TimeStampToken();
                        tst.Decode(attrValAsn.Encode());
                        dTbs = getDataToBeTimestamped(oid);
                        timeStamps.Add(new TimeStampValues(tst, dTbs, Utils.GetTimeStampType(oid)));
                    }
                    catch
                    {
                        //parent sign info'a dusurulmesin.
                    }
                }
            }
        }

        /// <summary>
        /// For OID ...2.20 it returns the encapsulated content octets, and for ...2.14 this
        /// signer's signature value. ...2.25 and ...2.26 are computed by ArchiveManager. The
        /// archive OIDs return null here, and initArchiveTsVals fills the Archive-type entries
        /// afterwards. An exception here is caught by the callers and drops that stamp.
        /// </summary>
        private byte[] getDataToBeTimestamped(String oid)
        {
            switch (oid)
            {
                case "1.2.840.113549.1.9.16.2.20":
                    return this.signedData.EncapContentInfo.EContent.Octet;
                case "1.2.840.113549.1.9.16.2.14":
                    return signerInfo.Signature.Octet;
                case "1.2.840.113549.1.9.16.2.25":
                    return ArchiveManager.DefaultInstance.GetTimeStampDataForCAdES_X_T1(this);
                case "1.2.840.113549.1.9.16.2.26":
                    return ArchiveManager.DefaultInstance.GetTimeStampDataForCAdES_X_T2(this);
                case "1.2.840.113549.1.9.16.2.27":
                case "1.2.840.113549.1.9.16.2.48":
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the cached state back into signerInfo. Each child is re-encoded through
        /// GetEncodedSignerInfo, which rebuilds the child's own subtree first. When the stamp list
        /// is non-empty, all unsigned attributes with the five stamp OIDs are removed and one
        /// attribute is re-added per entry, in list order. An empty children list or an empty stamp
        /// list leaves the matching attributes untouched.
        /// </summary>
        protected virtual void buildSignerInfo()
        {

            if (this.signatureInfos.Count > 0)
            {
                SignerInfos childSignerInfos = new SignerInfos();
                SignerInfo childSignerInfo = null;

                foreach (SignatureInfo sInfo in this.signatureInfos)
                {
                    childSignerInfo = new SignerInfo();
                    childSignerInfo.Decode(sInfo.GetEncodedSignerInfo());
                    childSignerInfos.Add(childSignerInfo);
                }

                BelmeTo.X509.Attribute attrCounterSignature =
                    Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.6");

                if (attrCounterSignature != null)
                {
                    // The existing attribute's values are replaced by decoding the encoded set of
                    // all current children, so earlier values not present in signatureInfos are
                    // dropped.
                    attrCounterSignature.Values.Decode(childSignerInfos.Encode());
                }
                else
                {
                    attrCounterSignature = new BelmeTo.X509.Attribute();
                    attrCounterSignature.Type.Value = "1.2.840.113549.1.9.6";
                    attrCounterSignature.Values.Decode(childSignerInfos.Encode());

                    signerInfo.UnsignedAttrs.Add(attrCounterSignature);
                }
            }

            if (timeStamps.Count > 0)
            {
                signerInfo.UnsignedAttrs.RemoveAttributes("1.2.840.113549.1.9.16.2.14");
                signerInfo.UnsignedAttrs.RemoveAttributes("1.2.840.113549.1.9.16.2.25");
                signerInfo.UnsignedAttrs.RemoveAttributes("1.2.840.113549.1.9.16.2.26");
                signerInfo.UnsignedAttrs.RemoveAttributes("1.2.840.113549.1.9.16.2.27");
                signerInfo.UnsignedAttrs.RemoveAttributes("1.2.840.113549.1.9.16.2.48");
                foreach (TimeStampValues tsVal in timeStamps)
                {
                    signerInfo.UnsignedAttrs.Add(TimeStampAttributeFactory.CreateInstance(tsVal.TimeStamp.Token.Encode(), tsVal.TimeStamp.Type).ToAsnAttribute());
                }
            }
        }

        /// <summary>
        /// Uses the preset digest when PDataDigest is set, otherwise hashes pDataBytes with the
        /// digest chosen from the SignerInfo's digest algorithm.
        /// </summary>
        protected virtual byte[] getDataDigest(IDigest iDigest)
        {
            if (PDataDigest != null)
                return PDataDigest;
            else
                return iDigest.Digest(pDataBytes);
        }

        /// <summary>
        /// Each level requires the previous one. BES needs a message digest, a signing-certificate
        /// attribute (OID ...2.12 or ...2.47), and, at level 0, a content type. EST adds ...2.14, C
        /// adds both ...2.21 and ...2.22, and X-Long adds ...2.23 and ...2.24, combined with the T1
        /// or T2 stamps. ESA adds ...2.27 or ...2.48. For example, a level-0 signer with ...9.4,
        /// ...2.47, ...9.3, ...2.14, ...2.21, ...2.22, ...2.23 and ...2.24 but no ...2.25 or
        /// ...2.26 yields ESX_L.
        /// </summary>
        public virtual SignatureType SignatureType
        {
            get
            {
                SignatureType sigType = SignatureType.None;

                if (hasAttribute("1.2.840.113549.1.9.4") &&
                   (hasAttribute("1.2.840.113549.1.9.16.2.12") || hasAttribute("1.2.840.113549.1.9.16.2.47")) &&
                   (level != 0 || hasAttribute("1.2.840.113549.1.9.3")))  //signing certificate uzerinde
                {
                    sigType = SignatureType.BES;

                    if (hasAttribute("1.2.840.113549.1.9.16.2.14"))
                    {
                        sigType = SignatureType.EST;
                    }
                    else if (!IsTimeStampSignatureInfo)  //BES den sonrasi icin T-Damgasi gerekli
                        return sigType;

                    // A missing C-level pair returns the level reached so far (EST, or BES for a
                    // time-stamp signature), without checking the higher attributes.
                    if (hasAttribute("1.2.840.113549.1.9.16.2.22") && hasAttribute("1.2.840.113549.1.9.16.2.21")) //CAdES-C oluyor.
                    {
                        sigType = SignatureType.ESC;
                    }
                    else
                        return sigType;

                    if (hasAttribute("1.2.840.113549.1.9.16.2.25"))
                    {
                        sigType = SignatureType.ESX_T1;
                    }
                    else if (hasAttribute("1.2.840.113549.1.9.16.2.26"))
                    {
                        sigType = SignatureType.ESX_T2;
                    }

                    // X-Long
                    if (hasAttribute("1.2.840.113549.1.9.16.2.24") && hasAttribute("1.2.840.113549.1.9.16.2.23"))
                    {
                        if (sigType == SignatureType.ESX_T1)							  // X-Long T1
                            sigType = SignatureType.ESX_L_T1;
                        else if (sigType == SignatureType.ESX_T2)						  // X-Long T2
                            sigType = SignatureType.ESX_L_T2;
                        else																	  // X-Long Type 1
                            sigType = SignatureType.ESX_L;
                    }
                    else
                        return sigType;

                    if (hasAttribute("1.2.840.113549.1.9.16.2.27") || hasAttribute("1.2.840.113549.1.9.16.2.48"))
                        sigType = SignatureType.ESA;
                }
                return sigType;
            }
        }

        /// <summary>
        /// Looks in both the unsigned and the signed attributes, so SignatureType accepts each OID
        /// from either set.
        /// </summary>
        private bool hasAttribute(string oid)
        {
            return Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, oid) != null ||
                   Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, oid) != null;
        }

        /// <summary>
        /// The default level accepts the signing-time attribute and finally falls back to
        /// DateTime.Now, so it does not throw when no time information exists.
        /// </summary>
        public virtual DateTime GetSigningTime()
        {
            return GetSigningTime(Config.SigningTimeLevel.SigningTime_And_GenTime);
        }

        public virtual DateTime GetControlTime()
        {
            if (this.controlTime == null || !this.controlTime.HasValue)
                return GetSigningTime();
            else
                return this.controlTime.Value;
        }

        public void setControlTime(DateTime cTime)
        {
            this.controlTime = cTime;
        }

        /// <summary>
        /// Decodes only the first value of the signed attribute with OID ...2.17, and returns null
        /// when the attribute is absent. The four getters that follow use the same pattern with
        /// their own OIDs and types.
        /// </summary>
        public virtual BelmeTo.ESF.SignerLocation GetSignerLocation()
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute("1.2.840.113549.1.9.16.2.17");
            if (attr == null)
                return null;
            BelmeTo.ESF.SignerLocation location = new BelmeTo.ESF.SignerLocation();
            location.Decode(attr.Values[0].Encode());
            return location;
        }

        public virtual BelmeTo.ESF.ContentReference GetContentReference()
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute("1.2.840.113549.1.9.16.2.10");
            if (attr == null)
                return null;
            BelmeTo.ESF.ContentReference cr = new BelmeTo.ESF.ContentReference();
            cr.Decode(attr.Values[0].Encode());
            return cr;
        }

        public virtual BelmeTo.ESF.CommitmentTypeIndication GetCommitmentType()
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute("1.2.840.113549.1.9.16.2.16");
            if (attr == null)
                return null;
            BelmeTo.ESF.CommitmentTypeIndication ct = new BelmeTo.ESF.CommitmentTypeIndication();
            ct.Decode(attr.Values[0].Encode());
            return ct;
        }

        public virtual BelmeTo.ESF.ContentHints GetContentHints()
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute("1.2.840.113549.1.9.16.2.4");
            if (attr == null)
                return null;
            BelmeTo.ESF.ContentHints ch = new BelmeTo.ESF.ContentHints();
            ch.Decode(attr.Values[0].Encode());
            return ch;
        }

        public virtual BelmeTo.ESF.ContentIdentifier GetContentIdentifier()
        {
            BelmeTo.X509.Attribute attr = GetSignedAttribute("1.2.840.113549.1.9.16.2.7");
            if (attr == null)
                return null;
            BelmeTo.ESF.ContentIdentifier ci = new BelmeTo.ESF.ContentIdentifier();
            ci.Decode(attr.Values[0].Encode());
            return ci;
        }

        /// <summary>
        /// The order of precedence is: the stored signingTime, then the earliest time stamp of type
        /// Signature, then the signing-time attribute when the level allows it, then DateTime.Now
        /// for SigningTime_And_GenTime. For example, Signature stamps at 10:05 and 10:02 give
        /// 10:02, and an Archive stamp at 09:00 is ignored.
        /// </summary>
        public virtual DateTime GetSigningTime(Config.SigningTimeLevel signingTimeLevel)
        {
            try
            {
                if (this.signingTime != null && this.signingTime.HasValue)
                    return this.signingTime.Value;
            }
            catch { }

            // DateTime.MaxValue marks that no Signature stamp was found, which is why the check
            // below compares against it.
            DateTime? stTime = new DateTime?(DateTime.MaxValue);
            foreach (TimeStampValues tsVals in this.timeStamps)
            {
                DateTime time = tsVals.Time, aux = stTime.Value;
                if (time < aux && tsVals.TimeStamp.Type == CalvoTec.TimeStamp.TimeStampType.Signature)
                    stTime = new DateTime?(tsVals.Time);
            }

            if (stTime != null && stTime.HasValue && stTime.Value != DateTime.MaxValue)
                return stTime.Value;
            else if (stTime.Value == DateTime.MaxValue)
            {
                // The attribute is consulted only for these two levels. When the level is
                // SigningTime and the attribute is missing, stTime becomes null and the method
                // reaches the throw.
                if (signingTimeLevel == Config.SigningTimeLevel.SigningTime ||
                    signingTimeLevel == Config.SigningTimeLevel.SigningTime_And_GenTime)
                    stTime = getSigningTimeAttrValue();
            }

            if (stTime != null && stTime.HasValue)
                return stTime.Value;

            if (signingTimeLevel == Config.SigningTimeLevel.SigningTime_And_GenTime)
                return DateTime.Now;

            throw new Exception("Imzalama zamani bilgisinin alinabilmesi icin zaman damgasi veya imzalama zamani niteligi bilgisi bulunamadi!");
        }

        /// <summary>
        /// Returns null unless exactly one signing-time value exists. The decoded value is
        /// converted to local time.
        /// </summary>
        private DateTime? getSigningTimeAttrValue()
        {
            if (HasSigningTimeAttribute)
            {
                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.5");
                BelmeTo.CMS.SigningTime sigTime = new BelmeTo.CMS.SigningTime();
                sigTime.Decode(attr.Values[0].Encode());

                return sigTime.Value.ToLocalTime();
            }
            return null;
        }

        /// <summary>
        /// Returns the stamp with the latest Time. On equal times the one met first is kept,
        /// because a later item needs a strictly greater time to replace it. An empty list gives
        /// null.
        /// </summary>
        public virtual TimeStampValues GetLastTimeStamp()
        {
            List<TimeStampValues> tsList = this.TimeStamps;
            TimeStampValues tsVal = null;
            foreach (TimeStampValues item in tsList)
            {
                if (tsVal != null && tsVal.Time.CompareTo(item.Time) >= 0)
                    continue;
                tsVal = item;
            }
            return tsVal;
        }

        /// <summary>
        /// Returns the earliest stamp whose Time is strictly after thisTS.Time, with ties keeping
        /// the first met. It returns null when none is later, and thisTS itself never qualifies.
        /// </summary>
        public virtual TimeStampValues GetFirstTimeStampAfter(TimeStampValues thisTS)
        {
            List<TimeStampValues> tsList = this.TimeStamps;
            TimeStampValues tsVal = null;
            foreach (TimeStampValues item in tsList)
            {
                if (thisTS.Time.CompareTo(item.Time) < 0)
                {
                    if (tsVal != null && tsVal.Time.CompareTo(item.Time) <= 0)
                        continue;
                    tsVal = item;
                }
            }
            return tsVal;
        }

        /// <summary>
        /// Decodes only the first value of the certificate-values attribute. The result is null
        /// when the attribute is absent, and an empty list when the attribute holds no
        /// certificates.
        /// </summary>
        internal virtual List<CertificateInfo> CertificateValues
        {
            get
            {
                List<CertificateInfo> retVal = new List<CertificateInfo>();

                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.16.2.23");
                if (attr == null)
                    return null;
                BelmeTo.ESF.CertificateValues list = new BelmeTo.ESF.CertificateValues();
                list.Decode(attr.Values[0].Encode());

                for (int i = 0; i < list.Count; i++)
                {
                    retVal.Add(new CertificateInfo(list[i]));
                    
                }

                return retVal;
            }
        }

        /// <summary>
        /// Decodes a fresh object from the attribute on each read, so CrlValues and OcspValues each
        /// parse the attribute again.
        /// </summary>
        internal virtual BelmeTo.ESF.RevocationValues RevocationValues
        {
            get
            {
                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.16.2.24");
                if (attr == null)
                    return null;
                BelmeTo.ESF.RevocationValues revVals = new BelmeTo.ESF.RevocationValues();
                revVals.Decode(attr.Values[0].Encode());
                return revVals;
            }
        }

        internal virtual List<BelmeTo.X509.CertificateList> CrlValues
        {
            get
            {
                BelmeTo.ESF.RevocationValues revVals = RevocationValues;
                if (revVals == null)
                    return null;
                List<Asn1.X509.CertificateList> retVal = new List<Asn1.X509.CertificateList>();

                for (int r = 0; r < revVals.CrlVals.Count; r++)
                {
                    retVal.Add(revVals.CrlVals[r]);
                }

                return retVal;
            }
        }

        internal virtual List<BelmeTo.X509.BasicOCSPResponse> OcspValues
        {
            get
            {
                BelmeTo.ESF.RevocationValues revVals = RevocationValues;
                if (revVals == null)
                    return null;
                List<Asn1.X509.BasicOCSPResponse> retVal = new List<Asn1.X509.BasicOCSPResponse>();

                for (int r = 0; r < revVals.OcspVals.Count; r++)
                {
                    retVal.Add(revVals.OcspVals[r]);
                }

                return retVal;
            }
        }

        internal virtual BelmeTo.ESF.CompleteCertificateRefs CertificateReferences
        {
            get
            {
                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.16.2.21");
                if (attr == null)
                    return null;
                BelmeTo.ESF.CompleteCertificateRefs retVal = new BelmeTo.ESF.CompleteCertificateRefs();
                retVal.Decode(attr.Values[0].Encode());
                return retVal;
            }
        }

        internal virtual BelmeTo.ESF.CompleteRevocationRefs RevocationReferences
        {
            get
            {
                BelmeTo.X509.Attribute attr = Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, "1.2.840.113549.1.9.16.2.22");
                if (attr == null)
                    return null;
                BelmeTo.ESF.CompleteRevocationRefs retVal = new BelmeTo.ESF.CompleteRevocationRefs();
                retVal.Decode(attr.Values[0].Encode());
                return retVal;
            }
        }

        /// <summary>
        /// Flattens the complete-revocation-references attribute into a list, or returns null when
        /// that attribute is missing. CrlReferences and OcspReferences filter this list.
        /// </summary>
        internal virtual List<BelmeTo.ESF.CrlOcspRef> CrlOcspReferences
        {
            get
            {
                BelmeTo.ESF.CompleteRevocationRefs revRefs = RevocationReferences;
                if (revRefs == null)
                    return null;

                List<BelmeTo.ESF.CrlOcspRef> retVal = new List<BelmeTo.ESF.CrlOcspRef>();

                for (int r = 0; r < revRefs.Count; r++)
                {
                    retVal.Add(revRefs[r]);
                }
                return retVal;
            }
        }

        internal virtual List<Asn1.ESF.CRLListID> CrlReferences
        {
            get
            {
                List<BelmeTo.ESF.CrlOcspRef> crlOcspRefs = CrlOcspReferences;
                if (crlOcspRefs == null)
                    return null;
                List<Asn1.ESF.CRLListID> retVal = new List<Asn1.ESF.CRLListID>();
                for (int c = 0; c < crlOcspRefs.Count; c++)
                {
                    // Only entries whose CRL identifier list is non-empty are kept. OcspReferences
                    // below applies the same filter to OCSP identifiers.
                    if (crlOcspRefs[c].Crlids.Crls.Count > 0)
                        retVal.Add(crlOcspRefs[c].Crlids);
                }

                return retVal;
            }
        }

        internal virtual List<Asn1.ESF.OcspListID> OcspReferences
        {
            get
            {
                List<BelmeTo.ESF.CrlOcspRef> crlOcspRefs = CrlOcspReferences;
                if (crlOcspRefs == null)
                    return null;
                List<Asn1.ESF.OcspListID> retVal = new List<Asn1.ESF.OcspListID>();
                for (int o = 0; o < crlOcspRefs.Count; o++)
                {
                    if (crlOcspRefs[o].Ocspids.OcspResponses.Count > 0)
                        retVal.Add(crlOcspRefs[o].Ocspids);
                }

                return retVal;
            }
        }

        /// <summary>
        /// A missing certificate or empty signed attributes fails at once. After that, content type
        /// and then message digest are checked, each stopping the method when the accumulated code
        /// is no longer SUCCESS. Only then is the signature checked against the re-encoded signed
        /// attributes with the certificate's public key.
        /// </summary>
        public virtual Result Verify(IVerificationProvider provider)
        {
            Result result = new Result(this, ResultCode.SUCCESS);

            if (certificate == null)
                return ResultReturner.ReturnFailed(result, "İmza Sertifikası bulunamadi!", ResultCode.VERIFICATION_ERROR);
            else if (signerInfo.SignedAttrs.Count == 0)
            {
                result.Code = ResultCode.VERIFICATION_ERROR;
                result.Message = "İmzalı Eklenti Mevcut Değil!";
                return result;
            }

            result.AddInnerResult(new Result(this, "İmzalı Eklentiler Mevcut", ResultCode.SUCCESS));
            result.AddInnerResult(CheckContent());
            if (result.Code != ResultCode.SUCCESS)
                return result;

            result.AddInnerResult(CheckDigest(provider.DigestFactory.GetInstance(new DigestParameters(this.signerInfo.DigestAlgorithm))));
            if (result.Code != ResultCode.SUCCESS)
                return result;

            byte[] signedBytes = GetSignedBytes();
            result.AddInnerResult(provider.Verify(signedBytes, signerInfo.Signature.Octet, signerInfo.SignatureAlgorithm, signerInfo.DigestAlgorithm, certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo));
            
            if (result.Code == ResultCode.SUCCESS)
                result.Message = "İmza uygun CMS yapısında";

            return result;
        }

        /// <summary>
        /// The message-digest attribute must exist with exactly one value, and its octets must
        /// equal getDataDigest's result.
        /// </summary>
        private Result CheckDigest(IDigest iDigest)
        {
            Result result = new Result(this, ResultCode.SUCCESS);

            BelmeTo.X509.Attribute msgDigVal = Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.4");

            if (msgDigVal == null)
                return ResultReturner.ReturnFailed(result, "Mesaj Özeti Bulunamadı.");
            if (msgDigVal.Values.Count != 1)
                return ResultReturner.ReturnFailed(result, "Birden fazla mesaj özet degeri var.");


            MessageDigest md = new MessageDigest();
            md.Decode(msgDigVal.Values[0].Encode());
            if (Utils.AreEqual(md.Octet, getDataDigest(iDigest)))
            {
                result.Message = "Mesaj Özet Kontrolü Başarılı";
                return result;
            }
            return ResultReturner.ReturnFailed(result, "Mesaj Özeti Geçersiz");
        }

        /// <summary>
        /// At level 0 the content-type attribute must hold exactly one decodable value equal to the
        /// SignedData's encapsulated content type. Above level 0 the attribute must be absent, and
        /// its presence alone fails the check.
        /// </summary>
        private Result CheckContent()
        {
            Result result = new Result(this, ResultCode.SUCCESS);

            BelmeTo.X509.Attribute contentType = Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, "1.2.840.113549.1.9.3");

            if (level == 0)
            {
                if (contentType == null)
                    return ResultReturner.ReturnFailed(result, "ContentType eklentisi yer almiyor");
                if (contentType.Values.Count != 1)
                    return ResultReturner.ReturnFailed(result, "ContentType eklentisi birden fazla deger iceriyor");

                ContentType ct = null;
                try
                {
                    ct = new ContentType();
                    ct.Decode(contentType.Values[0].Encode());
                }
                catch (Asn1.Exceptions.AsnException)
                {
                    return ResultReturner.ReturnFailed(result, "ContentType çözülemedi.");
                }
                if (this.signedData.EncapContentInfo.EContentType.Value == ct.Value)
                {
                    result.Message = "ContentType Kontrolü Başarılı";
                    return result;
                }
                return ResultReturner.ReturnFailed(result, "ContentType uyumsuz.");
            }
            else
            {
                if (contentType == null)
                {
                    result.Message = "ContentType Kontrolü Başarılı";
                    return result;
                }
                return ResultReturner.ReturnFailed(result, "Seri İmzalarda ContentType olmamali.");
            }
        }

        public virtual string DigestAlgorithm
        {
            get { return this.signerInfo.DigestAlgorithm.Algorithm.Value; }
        }

        /// <summary>
        /// Returns a new list, so removing entries from it leaves timeStamps unchanged.
        /// </summary>
        public virtual List<TimeStampValues> GetTimeStamps(CalvoTec.TimeStamp.TimeStampType type)
        {
            List<TimeStampValues> retVal = new List<TimeStampValues>();

            foreach (TimeStampValues ts in timeStamps)
            {
                if (ts.TimeStamp.Type == type)
                    retVal.Add(ts);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the Archive stamp with the greatest Time. Ties keep the earlier entry in load
        /// order, and null means no Archive stamp exists.
        /// </summary>
        internal virtual TimeStampValues GetLatestArchiveTimeStamp()
        {
            List<TimeStampValues> archiveTimeStamps = GetTimeStamps(CalvoTec.TimeStamp.TimeStampType.Archive);
            if (archiveTimeStamps.Count == 0)
                return null;
            if (archiveTimeStamps.Count == 1)
            {
                return archiveTimeStamps[0];
            }
            else
            {
                TimeStampValues retVal = archiveTimeStamps[0];
                for (int i = 1; i < archiveTimeStamps.Count; i++)
                {
                    if (archiveTimeStamps[i].Time > retVal.Time)
                        retVal = archiveTimeStamps[i];
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns the newest stamp of the type. Starting from DateTime.MinValue means any real
        /// time wins the first comparison, and a strict comparison keeps the first of equal times.
        /// </summary>
        private TimeStampValues getTimeStamp(CalvoTec.TimeStamp.TimeStampType type)
        {
            DateTime dt = DateTime.MinValue;
            TimeStampValues retVal = null;
            foreach (TimeStampValues tsVal in this.GetTimeStamps(type))
            {
                if (tsVal.TimeStamp.Type == type && Utils.CompareDateTime(tsVal.Time, dt) > 0)
                {
                    retVal = tsVal;
                    dt = tsVal.Time;
                }
            }
            return retVal;
        }

        internal virtual TimeStampValues GetSignatureTimeStamp()
        {
            return getTimeStamp(CalvoTec.TimeStamp.TimeStampType.Signature);
        }

        internal virtual TimeStampValues GetCAdES_T1_TimeStamp()
        {
            return getTimeStamp(CalvoTec.TimeStamp.TimeStampType.CAdES_X_T1);
        }

        internal virtual TimeStampValues GetCAdES_T2_TimeStamp()
        {
            return getTimeStamp(CalvoTec.TimeStamp.TimeStampType.CAdES_X_T2);
        }

        internal virtual TimeStampValues GetArchiveTimeStamp()
        {
            return getTimeStamp(CalvoTec.TimeStamp.TimeStampType.Archive);
        }

        public virtual string SignatureAlgorithm
        {
            get { return this.AsnSignedData.SignerInfos[0].SignatureAlgorithm.Algorithm.Value; }
        }

        public override string ToString()
        {
            return string.Format("{0} : @ {1}", this.certificate.GetSubjectName(NameType.FriendlyName), this.GetSigningTime().ToLocalTime());
        }

        /// <summary>
        /// Compares subject names only. It matches the signer certificate itself, or any
        /// certificate in the root chain that RootSource builds for it.
        /// </summary>
        internal virtual Boolean IsSignerOrOneOfRoots(CertificateInfo cert)
        {
            if (this.Certificate.SubjectX500Name == cert.SubjectX500Name)
                return true;

            foreach (CertificateInfo certInfo in new CalvoTec.Validation.Root.RootSource().GetRootCertChain(this.Certificate))
            {
                if (certInfo.SubjectX500Name == cert.SubjectX500Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the position of the first reference whose issuer (the first general name,
        /// unwrapped through GetValue), serial number and certificate hash all match certInfo. It
        /// returns -1 when no reference matches or the attribute is missing or empty.
        /// </summary>
        internal int GetCertificateReferenceIndexFor(CertificateInfo certInfo)
        {
            Asn1.ESF.CompleteCertificateRefs refs = this.CertificateReferences;
            if (refs == null || refs.Count < 1)
                return -1;

            byte[] issuerBytes, serialNumber, current;
            Asn1.X509.TBSCertificate tbsCert = certInfo.ToAsnCertificate().TbsCertificate;
            issuerBytes = tbsCert.Issuer.Encode();
            serialNumber = tbsCert.SerialNumber.OctetString;
            current = certInfo.RawData;

            for (int i = 0, len = refs.Count; i < len; i++)
            {
                Asn1.ESF.OtherCertID otherID = refs[i];
                if (Asn1.Utils.AreEqual(issuerBytes, Asn1.AsnType.GetValue(otherID.IssuerSerial.Issuer[0].Encode())) &&
                    Asn1.Utils.AreEqual(serialNumber, otherID.IssuerSerial.SerialNumber.OctetString) &&
                    Utils.CheckReference(otherID.OtherCertHash, current).Code == ResultCode.SUCCESS)
                    return i;
            }
            return -1;
        }

        internal virtual BelmeTo.X509.Attribute GetSignedAttribute(String oid)
        {
            return Asn1.Utils.GetAttributeByOid(signerInfo.SignedAttrs, oid);
        }

        internal virtual void RemoveUnsginedAttributes(String oid)
        {
            BelmeTo.Utils.RemoveAttributesByOid(signerInfo.UnsignedAttrs, oid);
        }

        /// <summary>
        /// Only the attribute's first value is decoded as the token. The stamp is appended to the
        /// list, and buildSignerInfo then rewrites the unsigned stamp attributes so they include it
        /// immediately.
        /// </summary>
        internal virtual void AddTimeStampAttribute(TimeStampAttr attr, CalvoTec.TimeStamp.TimeStampType type, byte[] dtbs)
        {
            BelmeTo.X509.TimeStampToken tst = new BelmeTo.X509.TimeStampToken();
            BelmeTo.X509.Attribute asnAttr = attr.ToAsnAttribute();
            tst.Decode(asnAttr.Values[0].Encode());
            timeStamps.Add(new TimeStampValues(tst, dtbs, type));

            buildSignerInfo();
        }

        /// <summary>
        /// The attribute is appended directly without going through the stamp list. A stamp
        /// attribute added this way is removed by the next buildSignerInfo whenever the stamp list
        /// is non-empty.
        /// </summary>
        internal virtual void AddUnsignedAttribute(BelmeTo.X509.Attribute attr)
        {
            signerInfo.UnsignedAttrs.Add(attr);
        }

        internal virtual BelmeTo.X509.Attribute GetUnsignedAttribute(String oid)
        {
            return Asn1.Utils.GetAttributeByOid(signerInfo.UnsignedAttrs, oid);
        }

        /// <summary>
        /// Rebuilds first so that cached child and stamp edits, applied recursively down the tree,
        /// appear in the encoding.
        /// </summary>
        internal virtual byte[] GetEncodedSignerInfo()
        {
            buildSignerInfo();
            return signerInfo.Encode();
        }

    }
}
