/*
 * Signs PDF documents as incremental updates: signPdf reserves a hex Contents placeholder, reads
 * the byte ranges around it, has signDetached build a detached CMS on the signing device, and
 * writes that CMS back into the placeholder. AddLtvToSignature appends certificates and downloaded
 * CRLs to the catalog's DSS and VRI dictionaries, then seals the document with a document
 * timestamp whose token comes from the BeforeLTVZd handler. AfterSign subscribers may replace the
 * CMS before it is embedded. The static validate and GetAsCMS methods work the other way, pulling
 * each signature's signed bytes, Contents value and DSS revocation data out of an existing PDF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Welvirex.CryptoHW;
using Welvirex.CryptoHW.Signing;
using CalvoTec.PdfSigning.Exceptions;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.X509;
using ZalneRio;

namespace CalvoTec.PdfSigning
{
    /// <summary>
    /// Receives the bytes the document timestamp covers and must return the token;
    /// AddLtvToSignature embeds whatever it returns.
    /// </summary>
    public delegate byte[] BeforeLTVZdHandler(object sender, byte[] hashValue);
    /// <summary>
    /// Receives the signed byte ranges and the CMS just produced; its return value replaces that
    /// CMS in the PDF.
    /// </summary>
    public delegate byte[] AfterSignHandler(object sender, byte[] messageBytes, byte[] signature);

    /// <summary>
    /// PDF signer.
    /// </summary>
    public class PdfSigner
    {
        #region Private Members

        /// <summary>
        /// Built lazily from signingCertificate on the first signPdf call and reused by every later
        /// call on this instance.
        /// </summary>
        private X509Certificate[] chain;
        private AfterSignHandler afterSignHandler;
        private BeforeLTVZdHandler beforeLTVZdHandler;
        /// <summary>
        /// Also the lock object in signDetached, so PdfSigner instances sharing one Device run
        /// their signing calls one at a time.
        /// </summary>
        private Device signingDevice;
        private CertificateInfo signingCertificate;
        private string logSource;

        #endregion

        #region Events

        /// <summary>
        /// Backed by afterSignHandler; with several subscribers the delegate call returns the last
        /// handler's value, so only that CMS is embedded.
        /// </summary>
        public event AfterSignHandler AfterSign
        {
            add
            {
                afterSignHandler += value;
            }
            remove
            {
                if (afterSignHandler != null)
                {
                    afterSignHandler -= value;
                }
            }
        }

        /// <summary>
        /// Invoked once per AddLtvToSignature call; with several subscribers only the last one's
        /// token is used.
        /// </summary>
        public event BeforeLTVZdHandler BeforeLTVZd
        {
            add
            {
                beforeLTVZdHandler += value;
            }
            remove
            {
                if (beforeLTVZdHandler != null)
                {
                    beforeLTVZdHandler -= value;
                }
            }
        }

        #endregion

        public PdfSigner(Device signingDevice, CertificateInfo signingCertificate, string logSource)
        {
            this.signingDevice = signingDevice;
            this.signingCertificate = signingCertificate;
            this.logSource = logSource;
        }

        /// <summary>
        /// Uses an empty log source.
        /// </summary>
        public PdfSigner(Device signingDevice, CertificateInfo signingCertificate)
            : this(signingDevice, signingCertificate, string.Empty)
        { }

        /// <summary>
        /// Adds PAdES-BES to a given pdf file. 
        /// </summary>
        /// <param name="pdfBytes">PDF document to digitally sign.</param>
        /// <param name="parameters">PDF signing parameters.</param>
        /// <returns>Signed pdf document</returns>
        public PdfSigningResult Sign(byte[] pdfBytes, PdfSigningParams parameters)
        {
            // Every failure becomes a failed PdfSigningResult instead of propagating:
            // PdfSigningException keeps its own code, other iText errors map to UnknownPdfError
            // and anything else to UnknownError, each carrying the exception's message.
            try
            {
                return signPdf(pdfBytes, parameters, false);
            }
            catch (PdfSigningException ex)
            {
                return new PdfSigningResult((StatusCode)ex.ErrorCode, ex.Message);
            }
            catch (PdfException ex)
            {
                return new PdfSigningResult(StatusCode.UnknownPdfError, ex.Message);
            }
            catch (Exception ex)
            {
                return new PdfSigningResult(StatusCode.UnknownError, ex.Message);
            }
        }

        /// <summary>
        /// Add digital signature to pdf file at backround
        /// </summary>
        /// <param name="pdfBytes">byte array of pdf file</param>
        /// <param name="parameters">PDF Signing Parameters</param>
        /// <returns>signed pdf result</returns>
        public PdfSigningResult AddSignature(byte[] pdfBytes, PdfSigningParams parameters)
        {
            try
            {
                // Uses the same exception mapping as Sign.
                return signPdf(pdfBytes, parameters, true);
            }
            catch (PdfSigningException ex)
            {
                return new PdfSigningResult((StatusCode)ex.ErrorCode, ex.Message);
            }
            catch (PdfException ex)
            {
                return new PdfSigningResult(StatusCode.UnknownPdfError, ex.Message);
            }
            catch (Exception ex)
            {
                return new PdfSigningResult(StatusCode.UnknownError, ex.Message);
            }

        }

        /// <summary>
        /// Adds LTV certificate and crl information to signature.
        /// </summary>
        /// <param name="pdfBytes">pdf bytes</param>
        /// <param name="imzaciSertifika">signer certificate</param>
        /// <param name="imzaZamanDamgasi">time stamp signer certificate</param>
        /// <param name="otherSertifikalar">other certificates for archive (like ca certificates)</param>
        public PdfSigningResult AddLtvToSignature(byte[] pdfBytes, CertificateInfo imzaciSertifika, CertificateInfo imzaZamanDamgasi, List<CertificateInfo> otherSertifikalar, string archiveMethod)
        {
            // This method has no catch, so parse, download and write errors reach the caller as
            // exceptions rather than a failed result.
            PdfReader reader = new PdfReader(pdfBytes);
            MemoryStream fout = new MemoryStream();
            // Append mode leaves existing bytes and signatures untouched; the DSS and the
            // timestamp go into a new incremental section.
            PdfStamper stp = PdfStamper.CreateSignature(reader, fout, '\0', null, true);
            AcroFields af = stp.AcroFields;
            ArrayList names = new ArrayList(new List<string>(af.GetSignatureNames()));
            // The last name from GetSignatureNames is the signature the VRI entry is attached to;
            // a PDF with no signatures leaves names empty and this index throws.
            string signatureName = (string)names[names.Count - 1];
            PdfDictionary sig = af.GetSignatureDictionary(signatureName);
            PdfDictionary catalog = reader.Catalog;

            #region queue

            ArrayList ocspCert = new ArrayList();
            ArrayList crl = new ArrayList();
            // These start empty and are replaced by the existing DSS arrays when present, so
            // earlier validation data is carried into the new DSS.
            PdfArray ocsps = new PdfArray();
            PdfArray crls = new PdfArray();
            PdfArray certs = new PdfArray();

            PdfDictionary dss = catalog.GetAsDict(new PdfName("DSS"));

            if (dss == null)
            {
                dss = new PdfDictionary();
            }
            else
            {
                if (dss.Contains(new PdfName("OCSPs")))
                    ocsps = dss.GetAsArray(new PdfName("OCSPs"));
                if (dss.Contains(new PdfName("CRLs")))
                    crls = dss.GetAsArray(new PdfName("CRLs"));
                if (dss.Contains(new PdfName("Certs")))
                    certs = dss.GetAsArray(new PdfName("Certs"));
            }

            ArrayList certList = new ArrayList();
            ArrayList certBouncy = new ArrayList();

            // The timestamp certificate contributes only its CRL, not its own certificate bytes.
            if (imzaZamanDamgasi != null && imzaZamanDamgasi.CRLDistributionPoints != null)
            {
                byte[] crlBytes = getCRL(imzaZamanDamgasi.CRLDistributionPoints);

                if (crlBytes != null && (!crl.Contains(crlBytes)))
                    crl.Add(crlBytes);
            }

            // Each extra certificate goes into the Certs array and its CRL, when one downloads,
            // into the CRL list; otherSertifikalar must not be null.
            foreach (CertificateInfo cert in otherSertifikalar)
            {
                Org.BouncyCastle.X509.X509Certificate bcCert = toBouncyCert(cert);
                if (!certBouncy.Contains(bcCert))
                {
                    certBouncy.Add(toBouncyCert(cert));
                    // certBouncy tracks certificates already taken, while certList holds their
                    // encoded bytes for the stream objects below.
                    certList.Add(bcCert.GetEncoded());
                }

                if (cert.CRLDistributionPoints != null)
                {
                    byte[] crlBytes = getCRL(cert.CRLDistributionPoints);

                    if (crlBytes != null && (!crl.Contains(crlBytes)))
                        crl.Add(crlBytes);
                }
            }

            // Any method other than the exact string "OCSP" adds the signer's CRL when the
            // certificate has distribution points. The comparison is case sensitive.
            if (!archiveMethod.Equals("OCSP") && imzaciSertifika.CRLDistributionPoints != null)
            {
                byte[] crlBytes = getCRL(imzaciSertifika.CRLDistributionPoints);
                if (crlBytes != null)
                    crl.Add(crlBytes);
            }

            PdfWriter writer = stp.Writer;

            PdfArray dssOcsps = new PdfArray();
            PdfArray dssCrls = new PdfArray();
            PdfArray dssCerts = new PdfArray();
            PdfArray vriCrls = new PdfArray();
            PdfArray vriOcsps = new PdfArray();
            PdfArray vriCerts = new PdfArray();
            PdfDictionary vri = new PdfDictionary();
            PdfDictionary vremap = new PdfDictionary();

            // Each CRL and certificate becomes its own Flate-compressed stream object, and its
            // reference goes into both the VRI array for this signature and the document-wide DSS
            // array.
            foreach (object crlBytes in crl)
            {
                PdfStream str = new PdfStream((byte[])crlBytes);
                str.FlateCompress();
                PdfIndirectReference iref = writer.AddToBody(str, false).IndirectReference;
                vriCrls.Add(iref);
                dssCrls.Add(iref);
            }
            foreach (object ocsp in ocspCert)
            {
                PdfStream str = new PdfStream((byte[])ocsp);
                str.FlateCompress();
                PdfIndirectReference iref = writer.AddToBody(str, false).IndirectReference;
                vriOcsps.Add(iref);
                dssOcsps.Add(iref);
            }
            foreach (object cert in certList)
            {
                PdfStream str = new PdfStream((byte[])cert);
                str.FlateCompress();
                PdfIndirectReference iref = writer.AddToBody(str, false).IndirectReference;
                vriCerts.Add(iref);
                dssCerts.Add(iref);
            }

            // VRI keys are written only for non-empty arrays, so with nothing collected the
            // signature still gets an empty VRI dictionary.
            if (vriOcsps.Size > 0)
                vri.Put(new PdfName("OCSP"), writer.AddToBody(vriOcsps, false).IndirectReference);
            if (vriCrls.Size > 0)
                vri.Put(new PdfName("CRL"), writer.AddToBody(vriCrls, false).IndirectReference);
            if (vriCerts.Size > 0)
                vri.Put(PdfName.Cert, writer.AddToBody(vriCerts, false).IndirectReference);

            byte[] contentsBytes = sig.GetAsString(PdfName.Contents).GetOriginalBytes();
            // The VRI key is the uppercase hex SHA-1 of the signature's Contents bytes:
            // BitConverter gives text like "AB-0F-...", the replacements strip the dashes and
            // ToUpper yields "AB0F...", 40 characters in all.
            PdfName key = new PdfName(BitConverter.ToString(SHA1.Create().ComputeHash(contentsBytes)).ToLower().Replace("-", " ").Replace(" ", "").ToUpper());
            vremap.Put(key, writer.AddToBody(vri, false).IndirectReference);
            dss.Put(new PdfName("VRI"), writer.AddToBody(vremap, false).IndirectReference);

            // Existing DSS streams are re-added after the new ones, so each merged array lists
            // this call's entries first, then the earlier ones.
            if (certs != null)
            {
                for (int i = 0; i < certs.Size; i++)
                {
                    PrStream b = (PrStream)certs.GetAsStream(i);
                    ((PdfStream)b).FlateCompress();
                    PdfIndirectReference iref = writer.AddToBody(b, false).IndirectReference;
                    dssCerts.Add(iref);
                }
            }

            if (ocsps != null)
            {
                for (int i = 0; i < ocsps.Size; i++)
                {
                    PrStream b = (PrStream)ocsps.GetAsStream(i);
                    ((PdfStream)b).FlateCompress();
                    PdfIndirectReference iref = writer.AddToBody(b, false).IndirectReference;
                    dssOcsps.Add(iref);
                }
            }

            if (crls != null)
            {
                for (int i = 0; i < crls.Size; i++)
                {
                    PrStream b = (PrStream)crls.GetAsStream(i);
                    ((PdfStream)b).FlateCompress();
                    PdfIndirectReference iref = writer.AddToBody(b, false).IndirectReference;
                    dssCrls.Add(iref);
                }
            }

            if (dssOcsps.Size > 0)
                dss.Put(new PdfName("OCSPs"), writer.AddToBody(dssOcsps, false).IndirectReference);
            if (dssCrls.Size > 0)
                dss.Put(new PdfName("CRLs"), writer.AddToBody(dssCrls, false).IndirectReference);
            if (dssCerts.Size > 0)
                dss.Put(new PdfName("Certs"), writer.AddToBody(dssCerts, false).IndirectReference);

            // The merged DSS replaces the catalog's DSS entry in the incremental update.
            catalog.Put(new PdfName("DSS"), writer.AddToBody(dss, false).IndirectReference);

            PdfSignatureAppearance sap = stp.SignatureAppearance;
            // A zero-size rectangle on page 1 makes the timestamp field invisible.
            sap.SetVisibleSignature(new Rectangle(0f, 0f, 0f, 0f), 1, null);
            // The ETSI.RFC3161 sub-filter with Type DocTimeStamp marks a document timestamp;
            // validate later recognizes it by that Type.
            PdfSignature timeStampDic = new PdfSignature(PdfName.AdobePpklite, new PdfName("ETSI.RFC3161"));
            timeStampDic.Put(PdfName.TYPE, new PdfName("DocTimeStamp"));
            sap.CryptoDictionary = timeStampDic;
            // 5000 bytes are reserved for the token, so the hex placeholder is 5000 * 2 + 2 =
            // 10002 characters: two hex digits per byte plus the angle brackets.
            int contentEstimated = 5000;
            System.util.NullValueDictionary<PdfName, int> exc = new System.util.NullValueDictionary<PdfName, int>();
            exc.Add(PdfName.Contents, contentEstimated * 2 + 2);
            sap.PreClose(exc);
            Stream rg = sap.RangeStream;
            MemoryStream ss = new MemoryStream();
            int read = 0;
            byte[] buff = new byte[contentEstimated];
            // RangeStream yields the file minus the placeholder, read in chunks into one array;
            // these are the bytes the token must cover.
            while ((read = rg.Read(buff, 0, contentEstimated)) > 0)
            {
                ss.Write(buff, 0, read);
            }
            byte[] signedRangeBytes = ss.ToArray();

            byte[] timeStampToken = null;
            // A BeforeLTVZd handler must be attached: with none, timeStampToken stays null and the
            // Array.Copy below throws ArgumentNullException.
            if (beforeLTVZdHandler != null)
            {
                timeStampToken = beforeLTVZdHandler(this, signedRangeBytes);
            }

            // The token is zero-padded to the 5000 reserved bytes; a longer token makes Array.Copy
            // throw.
            byte[] paddedSig = new byte[contentEstimated];
            Array.Copy(timeStampToken, 0, paddedSig, 0, timeStampToken.Length);

            PdfDictionary sigdict = new PdfDictionary();
            sigdict.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
            // Close writes the padded token into the placeholder and completes the incremental
            // update into fout.
            sap.Close(sigdict);
            #endregion

            return new PdfSigningResult(fout.ToArray());
        }

        /// <summary>
        /// Tries the URLs in order and stops at the first non-null download; an empty download also
        /// stops the loop and yields null, as do an empty list and all-failed downloads.
        /// </summary>
        private static byte[] getCRL(string[] crlUrlList)
        {
            byte[] result = null;

            foreach (string url in crlUrlList)
            {
                result = Utils.DownloadFrom(url, null);

                if (result != null)
                {
                    break;
                }
            }

            if (result == null || result.Length == 0)
            {
                return null;
            }

            return result;
        }

        private PdfSigningResult signPdf(byte[] pdfBytes, PdfSigningParams parameters, bool addSignature)
        {
            // PDF Reader
            PdfReader reader = null;
            try
            {
                // Any parse failure is rethrown as InvalidPdfFormatException, which Sign and
                // AddSignature turn into a result with its status code.
                reader = new PdfReader(pdfBytes);
            }
            catch (Exception ex)
            {
                throw new InvalidPdfFormatException(ex.Message);
            }

            // Certificate chain
            try
            {
                if (chain == null)
                {
                    this.chain = new X509Certificate[] { toBouncyCert(signingCertificate) };
                }
            }
            catch (Exception ex)
            {
                // chain is assigned only on success, so after a parse failure it stays null and
                // the next call tries again.
                throw new InvalidCertificateFormatException(ex.Message);
            }

            MemoryStream fout = new MemoryStream();
            // Append mode adds the signature as an incremental update, so earlier signatures still
            // cover their own byte ranges.
            PdfSignatureAppearance sap = PdfStamper.CreateSignature(reader, fout, '\0', null, true).SignatureAppearance;
            // adding Acro 6 Layer
            sap.Acro6Layers = parameters.Acro6Layer;
            sap.CertificationLevel = (int)parameters.CertificateLevel;
            sap.SetVisibleSignature(parameters.Rectangle, parameters.Page, null);
            sap.Reason = parameters.Reason;
            sap.Location = parameters.Location;

            if (parameters.Layer2FontParams != null)
            {
                sap.Layer2Font = FontFactory.GetFont(parameters.Layer2FontParams.FontName, parameters.Layer2FontParams.Encoding, BaseFont.EMBEDDED, parameters.Layer2FontParams.FontSize, parameters.Layer2FontParams.FontStyle, parameters.Layer2FontParams.FontColor);
            }
            else
            {
                // Without SetLayer2Font the description text uses embedded Helvetica, 8 points,
                // normal style, blue.
                sap.Layer2Font = FontFactory.GetFont("Helvetica", "UTF-8", BaseFont.EMBEDDED, 8, Font.NORMAL, iTextSharp.text.BaseColor.Blue);
            }
            sap.Layer2Text = parameters.Layer2Text;
            // Local clock time, reused below as the dictionary's date.
            sap.SignDate = DateTime.Now;
            sap.Image = parameters.Image;
            // The graphic render mode draws SignatureGraphic, so the image is given there too.
            if (parameters.RenderMode == PdfSignatureAppearance.SignatureRender.GraphicAndDescription)
                sap.SignatureGraphic = parameters.Image;
            sap.ImageScale = parameters.ImageScale;

            // The ETSI.CAdES.detached sub-filter declares that Contents holds a detached CMS.
            PdfSignature dic = new PdfSignature(PdfName.AdobePpklite, new PdfName("ETSI.CAdES.detached"));
            dic.Date = new PdfDate(sap.SignDate);
            // The dictionary's signer name is the CN of the single certificate in chain.
            dic.Name = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");

            if (sap.Reason != null)
                dic.Reason = sap.Reason;
            if (sap.Location != null)
                dic.Location = sap.Location;

            sap.CryptoDictionary = dic;
            // This call only supplies the chain for the appearance. The signature itself is made
            // externally in signDetached.
            sap.SetCrypto(null, chain, null, null);
            sap.Render = parameters.RenderMode;

            System.util.NullValueDictionary<PdfName, int> exc = new System.util.NullValueDictionary<PdfName, int>();
            // Reserves room for CSize bytes: two hex characters per byte plus the two angle
            // brackets, so a CSize of 8192 gives 16386.
            exc[PdfName.Contents] = parameters.CSize * 2 + 2;
            sap.PreClose(exc);

            Stream rg = sap.RangeStream;
            MemoryStream ss = new MemoryStream();
            int read = 0;
            byte[] buff = new byte[parameters.CSize];
            // Collects everything except the placeholder; these bytes are what signDetached signs.
            while ((read = rg.Read(buff, 0, parameters.CSize)) > 0)
            {
                ss.Write(buff, 0, read);
            }

            byte[] cms = signDetached(ss.ToArray());

            // The CMS is zero-padded to CSize; a CMS longer than CSize makes Array.Copy throw,
            // which Sign reports as UnknownError.
            byte[] paddedSig = new byte[parameters.CSize];

            PdfDictionary sigDict = new PdfDictionary();

            Array.Copy(cms, 0, paddedSig, 0, cms.Length);

            sigDict.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
            sap.Close(sigDict);

            return new PdfSigningResult(fout.ToArray());
        }

        private byte[] signDetached(byte[] dataToBeSigned)
        {
            try
            {
                ZalneRio.Document document = new ZalneRio.Document(dataToBeSigned);
                IDigest digest = new DotNetSha256Digestor();
                RsaSigner rsaSigner = new RsaSigner(this.signingDevice, this.signingCertificate);
                rsaSigner.SetDigest(digest);

                // The lock covers only the Sign call, so access to the shared device is serialized
                // while setup and the AfterSign handler run outside it.
                lock (signingDevice)
                {
                    document.Sign(rsaSigner, new List<Pkcs9Attribute>() { new SigningTimeAttr(DateTime.Now) });
                }

                byte[] cms = document.DetachedSignedData;

                // AfterSign subscribers receive the signed bytes and the CMS and may return a
                // different CMS, which is embedded instead.
                if (this.afterSignHandler != null)
                {
                    cms = this.afterSignHandler(this, dataToBeSigned, cms);
                }

                return cms;
            }
            catch (Exception ex)
            {
                // Any failure here, including one thrown by a handler, surfaces as
                // CmsSigningException carrying only the message.
                throw new CmsSigningException(ex.Message);
            }
        }

        /// <summary>
        /// Turns the certificate's RawData into a BouncyCastle certificate, the form used for the
        /// chain and for the encoded Certs bytes.
        /// </summary>
        private Org.BouncyCastle.X509.X509Certificate toBouncyCert(CertificateInfo certificateInfo)
        {
            X509CertificateParser parser = new X509CertificateParser();
            return parser.ReadCertificate(certificateInfo.RawData);
        }

        #region Static Methods

        /// <summary>
        /// Validates a pdf file with signatures
        /// </summary>
        /// <param name="pdfBytes">Pdf file to be validated</param>
        public static PdfSignerInfo[] validate(byte[] pdfBytes, out List<byte[]> crls, out List<byte[]> ocsps)
        {
             // Both out lists are created first, so they are non-null even when the PDF has no
             // DSS.
             crls= new List<byte[]>();
             ocsps = new List<byte[]>();
            
            PdfReader reader = new PdfReader(pdfBytes);
            AcroFields af = reader.AcroFields;
            ArrayList names = new ArrayList(new List<string>(af.GetSignatureNames()));

            // Sorting makes the result order alphabetical by field name, not the order of
            // signatures in the file.
            names.Sort();


            PdfDictionary dss = reader.Catalog.GetAsDict(new PdfName("DSS"));

            PdfArray dssOcsps = null;
            PdfArray dssCrls = null;

            if (dss != null)
            {
                if (dss.Contains(new PdfName("OCSPs")))
                    dssOcsps = dss.GetAsArray(new PdfName("OCSPs"));

                if (dss.Contains(new PdfName("CRLs")))
                    dssCrls = dss.GetAsArray(new PdfName("CRLs"));
            }

            if (dssCrls != null)
            {
                for (int i = 0; i < dssCrls.Size; i++)
                {
                    // GetStreamBytes returns decoded stream content, so compressed CRL and OCSP
                    // streams come back as their raw encodings.
                    byte[] b = PdfReader.GetStreamBytes((PrStream)dssCrls.GetAsStream(i));
                    crls.Add(b);
                }
            }

            if (dssOcsps != null)
            {
                for (int i = 0; i < dssOcsps.Size; i++)
                {
                    byte[] b = PdfReader.GetStreamBytes((PrStream)dssOcsps.GetAsStream(i));
                    ocsps.Add(b); 
                }
            }
             

            PdfSignerInfo[] result = new PdfSignerInfo[names.Count];
            int k = 0;
            foreach (string name in names)
            {
                result[k] = new PdfSignerInfo();               

                // VerifySignature parses the signature's PKCS#7; only its SignDate is used below.
                PdfPkcs7 signerPkcs = af.VerifySignature(name);                

                PdfDictionary dictionary = af.GetSignatureDictionary(name);
                // ByteRange is [start1 length1 start2 length2], the two spans around the Contents
                // placeholder; joining them rebuilds the signed bytes.
                IList<PdfObject> arrayList = (dictionary.Get(PdfName.Byterange) as PdfArray).ArrayList;
                int start1 = (arrayList[0] as PdfNumber).IntValue;
                int length1 = (arrayList[1] as PdfNumber).IntValue;
                int start2 = (arrayList[2] as PdfNumber).IntValue;
                int length2 = (arrayList[3] as PdfNumber).IntValue;
                // Checked before copying, so a malformed ByteRange yields
                // InvalidPdfFormatException instead of an array copy error.
                checkByteRange(pdfBytes.Length, start1, length1, start2, length2);
                byte[] signedBytes = new byte[length1 + length2];
                Array.Copy(pdfBytes, start1, signedBytes, 0, length1);
                Array.Copy(pdfBytes, start2, signedBytes, length1, length2);

                // The Contents bytes include any zero padding after the CMS.
                byte[] signatureValue = (af.GetSignatureDictionary(name).Get(PdfName.Contents) as PdfString).GetBytes();

                result[k].SignatureName = name;
                result[k].SignedData = signedBytes;
                result[k].SignatureValue = signatureValue;
                result[k].SignatureDate = signerPkcs.SignDate;                

                PdfObject obj = null;
                obj = dictionary.Get(new PdfName("Type"));
                // Only a Type of /DocTimeStamp, as AddLtvToSignature writes, marks a timestamp; a
                // missing Type counts as an ordinary signature.
                if (obj !=null && obj.ToString().Equals("/DocTimeStamp"))
	            {
                    result[k].IsTimeStamp = true;
	            }
                else
                {
                    result[k].IsTimeStamp = false;
                }

                k++; 
            }

            return result;
        }

        private static void checkByteRange(int length, int start1, int length1, int start2, int length2)
        {
            // The long casts stop the sums from overflowing: a start of 2,000,000,000 plus a
            // length of 500,000,000 would wrap negative as int and pass, but as long it exceeds
            // the file length and is rejected.
            if (start1 < 0 || length1 < 0 || start2 < 0 || length2 < 0
                || (long)start1 + length1 > length || (long)start2 + length2 > length)
            {
                throw new InvalidPdfFormatException("Invalid signature byte range");
            }
        }
        #endregion

        public static List<byte[]> GetAsCMS(byte[] pdfBytes)
        {
            List<byte[]> cms = new List<byte[]>();

            PdfReader reader = new PdfReader(pdfBytes);

            AcroFields af = reader.AcroFields;
            ArrayList names = new ArrayList(new List<string>(af.GetSignatureNames()));


            // Names are used in the order returned, not sorted as in validate.
            foreach (string name in names)
            {
                af.VerifySignature(name);

                PdfDictionary dictionary = af.GetSignatureDictionary(name);
                IList<PdfObject> arrayList = (dictionary.Get(PdfName.Byterange) as PdfArray).ArrayList;
                int start1 = (arrayList[0] as PdfNumber).IntValue;
                int length1 = (arrayList[1] as PdfNumber).IntValue;
                int start2 = (arrayList[2] as PdfNumber).IntValue;
                int length2 = (arrayList[3] as PdfNumber).IntValue;
                checkByteRange(pdfBytes.Length, start1, length1, start2, length2);
                byte[] signedBytes = new byte[length1 + length2];
                Array.Copy(pdfBytes, start1, signedBytes, 0, length1);
                Array.Copy(pdfBytes, start2, signedBytes, length1, length2);

                byte[] signatureValue = (af.GetSignatureDictionary(name).Get(PdfName.Contents) as PdfString).GetBytes();

                // Each signature's document is built from its signed bytes and Contents value, and
                // its SignedData is collected in signature order.
                ZalneRio.Document document = new ZalneRio.Document(signedBytes, signatureValue, true);
                cms.Add(document.SignedData);
            }


            return cms;
        }
    }
}
