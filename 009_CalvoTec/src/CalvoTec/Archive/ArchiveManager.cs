/*
 * Adds long-term validation data to signatures: certificate and revocation references, the
 * certificate and revocation values behind them, and time stamps over byte layouts built from the
 * signature. References are added first, as unsigned attributes. Values are then resolved from
 * those references, certificate values before revocation values. Time-stamp data is built by
 * concatenating encoded parts, and each method first checks that the attributes it depends on are
 * present. The same layouts are rebuilt when an archive stamp is validated. Each lookup store or
 * source copies this manager's Config.
 */
#pragma warning disable
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using ZalneRio;
using ZalneRio.Parsing;
using ZalneRio.Config;
using ZalneRio.FwIntegration;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.ESF;
using BelmeTo.X509;
using BelmeTo.Extras;
using CalvoTec.TimeStamp;
using CalvoTec.Validation;
using CalvoTec.Validation.Root;
using CalvoTec.Validation.Crl;
using System.Collections.Generic;
using Welvirex.Asn1Utils;
using CalvoTec.Ocsp;

namespace CalvoTec.Archive
{
    /// <summary>
    /// Each public operation has three overloads: one for a whole Document that loops over its
    /// SignatureInfos, one for a single SignatureInfo, and one for a TimeStampValues that uses the
    /// first SignatureInfo of its time-stamp token.
    /// </summary>
    public class ArchiveManager : IConfigurable 
    {
        /// <summary>
        /// Bit flags for isAppropriateForArchive; callers OR them together, so CheckCertificateRefs
        /// | CheckRevocationRefs is 4 | 8 = 12, and each set bit enables one presence check.
        /// </summary>
        private const int CheckSignatureTimeStamp = 1;
        private const int CheckSignatureLevel = 2;
        private const int CheckCertificateRefs = 4;
        private const int CheckRevocationRefs = 8;
        private const int CheckCertificateVals = 16;
        private const int CheckRevocationVals = 32;
        private const int CheckCAdES_T1_TimeStamp = 64;
        private const int CheckCAdES_T2_TimeStamp = 128;

        /// <summary>
        /// Created lazily on the first read of DefaultInstance and reused after that.
        /// </summary>
        private static ArchiveManager instance;
        /// <summary>
        /// Left null until set, in which case Config falls back to WelvirexConfig.DefaultConfig.
        /// </summary>
        private WelvirexConfig config;

        public static ArchiveManager DefaultInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ArchiveManager();
                }
                return instance;
            }
        }

#region "AddArchiveReferences methods"

        /// <summary>
        /// Processes signatures in collection order; an exception from one signature stops the loop
        /// and leaves earlier signatures already changed.
        /// </summary>
        public void AddArchiveReferences(Document doc)
        {
            foreach (SignatureInfo sgnInfo in doc.SignatureInfos)
            {
                AddArchiveReferences(sgnInfo);
            }
        } 

        /// <summary>
        /// Passing null as the control time makes revocation lookups use the signature's own
        /// signing time.
        /// </summary>
        public void AddArchiveReferences(SignatureInfo signatureInfo)
        {
            AddArchiveReferences(signatureInfo, null);
        }
        /// <summary>
        /// A time-stamp token's own SignatureInfo needs no signature time stamp, so it is checked
        /// with no flags; any other signature must already carry one. Certificate references are
        /// added before revocation references because addRevocationReferences walks the signature's
        /// certificate references to find which issuers need revocation data.
        /// </summary>
        public void AddArchiveReferences(SignatureInfo signatureInfo, DateTime? controlTime)
        {
            if (signatureInfo.IsTimeStampSignatureInfo == true)
                isAppropriateForArchive(signatureInfo, 0);
            else
                isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureTimeStamp);

            AddCertificateReferences(signatureInfo);
            this.addRevocationReferences(signatureInfo, controlTime);
        }

        /// <summary>
        /// Adds ArchiveReferences with controlTime = currentDateTime
        /// </summary>
        /// <param name="timeStampValues"></param>
        public void AddArchiveReferences(TimeStampValues timeStampValues)
        {
            // Uses the current local time as the control time rather than the token's signing
            // time.
            AddArchiveReferences(timeStampValues, DateTime.Now);
        }

        /// <summary>
        /// Adds ArchiveReferences with specified controlTime
        /// </summary>
        /// <param name="timeStampValues"></param>
        /// <param name="controlTime"></param>
        public void AddArchiveReferences(TimeStampValues timeStampValues, DateTime controlTime)
        {
            // Only the first SignatureInfo of the time-stamp token is processed.
            AddArchiveReferences(timeStampValues.TimeStamp.SignatureInfos[0], controlTime);
        }

        private void addRevocationReferences(SignatureInfo signatureInfo)
        {
            this.addRevocationReferences(signatureInfo, null);
        }

        /// <summary>
        /// Builds a CompleteRevocationRefs with two CrlOcspRef groups. The first holds the signer
        /// certificate's revocation reference. The second is shared by every certificate in the
        /// certificate references, so duplicates across the chain are dropped by the equality check
        /// in addRevocationReferencesOfCertificate.
        /// </summary>
        private void addRevocationReferences(SignatureInfo signatureInfo, DateTime? signingTime)
        {
            CompleteCertificateRefs compCertRefs = signatureInfo.CertificateReferences;
            // Existing attributes with this OID are removed before a new one is added at the end,
            // so repeated calls replace the attribute instead of stacking copies.
            signatureInfo.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.22");

            // A null control time falls back to the signature's own signing time; from here on
            // signingTime.Value is assumed non-null.
            if (signingTime == null)
            {
                signingTime = signatureInfo.GetSigningTime();
            }

            CompleteRevocationRefs revRefs = new CompleteRevocationRefs();
            CrlOcspRef refList = new CrlOcspRef();

            // The signer certificate goes through with isSignerCert true.
            this.addRevocationReferencesOfCertificate(signatureInfo.Certificate, signingTime.Value, refList, signatureInfo, true);
            revRefs.Add(refList);

            OtherCertID cert;
            CertificateInfo rootCert = null;
            // Resolves each referenced issuer/serial to a certificate from the signature's own
            // material.
            RootSource rootSource = new RootSource(signatureInfo);
            refList = new CrlOcspRef();

            for (int i = 0; i < compCertRefs.Count; i++)
            {
                cert = compCertRefs[i];
                rootCert = rootSource.GetRootCert(cert.IssuerSerial);

                // A reference that cannot be resolved aborts the whole operation, and the message
                // names the first issuer name component; no partial attribute is written, since
                // the add comes after the loop.
                if (rootCert == null)
                {
                    throw new Exception("Kök sertifika bulunamadı: " +
                        new NameParser(cert.IssuerSerial.Issuer[0].Value as Name).GetString());
                }

                // Self-issued certificates (issuer name equal to subject name) are skipped, so no
                // revocation data is looked up for a self-signed root.
                if (rootCert.IssuerX500Name == rootCert.SubjectX500Name)
                {
                    continue;
                }
                this.addRevocationReferencesOfCertificate(rootCert, signingTime.Value, refList, signatureInfo, false);
            }

            revRefs.Add(refList);
            signatureInfo.AddUnsignedAttribute(new CompleteRevocationRefsAttr(revRefs).ToAsnAttribute());
        }

        /// <summary>
        /// Tries OCSP first and falls back to CRL only if no OCSP reference ends up in refList.
        /// Each failed step appends a line to errMsg. If neither source yields a reference, the
        /// collected lines are thrown, and the catch wraps every exception with the certificate
        /// subject and the signing time.
        /// </summary>
        private void addRevocationReferencesOfCertificate(CertificateInfo certificateInfo,
            DateTime signingTime, CrlOcspRef refList, SignatureInfo signatureInfo, bool isSignerCert)
        {
            try
            {
                #region --- add ocsp reference ---

                string errMsg = "";

                byte[] tmpBytes = null;
                Result r = new Result(this, ResultCode.OK);

                bool found = false;

                // The OCSP response is looked up in the local OcspStore for this certificate at
                // the signing time; null means none was stored.
                BelmeTo.X509.BasicOCSPResponse ocspResponse = findOcsp(certificateInfo, signingTime);
                if (ocspResponse != null)
                {
                    BelmeTo.ESF.OcspResponsesID ocspResponseIdAsn = (OcspResponsesID)(Welvirex.Asn1Utils.ArchiveFactory<OcspResponsesID>.CreateData(ocspResponse.Encode()));
                    tmpBytes = ocspResponseIdAsn.Encode();
                    // Duplicate detection compares the encoded IDs via areEqual. An identical ID
                    // already in refList counts as found without being added again, so a shared
                    // issuer contributes one entry.
                    foreach (OcspResponsesID ocspResponseIdAsnLoaded in refList.Ocspids.OcspResponses)
                    {
                        if (areEqual(tmpBytes, ocspResponseIdAsnLoaded.Encode()))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        if (r.Code == ResultCode.OK)
                        {
                            refList.Ocspids.OcspResponses.Add(ocspResponseIdAsn);
                            found = true;
                        }
                        else
                        {
                            errMsg += " - Ocsp Grace periyodu dolmam\u0131\u015f!\u000a";
                        }
                    }
                }
                else 
                {
                    errMsg += " - \u0130mzalma tarihine ili\u015fkin Ocsp verisi bulunamad\u0131!\u000a";
                }

                // An OCSP reference, new or already present, is enough; the CRL section runs only
                // when OCSP yielded nothing.
                if (found)
                {
                    return;
                }

                #endregion

                #region --- add crl reference ---
                found = false;

                // The CRL comes from a CrlSource built over the signature, not from the local
                // CrlStore overload below.
                BelmeTo.Extras.CertificateListLite crl = findCrl(signatureInfo, certificateInfo);
                if (crl != null)
                {
                    BelmeTo.ESF.CrlValidatedID crlIdAsn = (CrlValidatedID)(Welvirex.Asn1Utils.ArchiveFactory<CrlValidatedID>.CreateData(crl.Encode()));
                    tmpBytes = crlIdAsn.Encode();
                    foreach (CrlValidatedID crlIdAsnLoaded in refList.Crlids.Crls)
                    {
                        if (areEqual(tmpBytes, crlIdAsnLoaded.Encode()))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // For the signer certificate the add is gated on r being OK; for chain
                        // certificates the CRL reference is added as soon as it is not a
                        // duplicate.
                        if (isSignerCert)
                        {
                            if (r.Code == ResultCode.OK)
                            {
                                refList.Crlids.Crls.Add(crlIdAsn);
                                found = true;
                            }
                            else
                            {
                                errMsg += " - Sil Grace periyodu dolmam\u0131\u015f!\u000a";
                            }
                        }
                        else
                        {
                            refList.Crlids.Crls.Add(crlIdAsn);
                            found = true;
                        }
                    }
                }
                else
                {
                    errMsg += " - \u0130mzalma tarihine ili\u015fkin Sil dosyas\u0131 bulunamad\u0131!\u000a";
                }

                // Reaching here without a reference means both lookups failed; errMsg then holds
                // one line per failed step.
                if (!found) 
                {
                    throw new Exception(errMsg);
                }

                #endregion
            }
            catch (Exception e)
            {
                // Wraps inner failures in a new Exception that carries only the inner message, so
                // the original exception type and stack are not kept as an inner exception.
                throw new Exception(string.Format("'{0}' Sertifikası için imzalama tarihine ({1}) ilişkin iptal verisi referansı eklenemedi:\n{2}",
                    certificateInfo.GetSubjectName(NameType.RFC2554),
                    signingTime.ToLocalTime().ToString(),
                    e.Message));
            }
        }

        /// <summary>
        /// Builds a CrlSource over the signature with this manager's config and a validation
        /// factory bound to the certificate, then searches it by the certificate's raw bytes. Any
        /// non-OK search result becomes null, so the caller sees "not found" rather than the search
        /// error.
        /// </summary>
        private CertificateListLite findCrl(SignatureInfo signatureInfo, CertificateInfo certificateInfo)
        {
            CrlSource crlSource = new CrlSource(signatureInfo);
            WelvirexConfig.CopyConfig(this, crlSource);
            crlSource.Build(new CrlValidationFactory(signatureInfo, certificateInfo));
            SearchResult sr = crlSource.GetData(certificateInfo.RawData);
            if (sr.Result.Code != ResultCode.OK)
                return null;
            CertificateListLite crl = new CertificateListLite();
            crl.Decode(sr.Data);
            return crl;
        }

        /// <summary>
        /// Looks in the local CRL store for a file matching the certificate at the given time.
        /// </summary>
        private CertificateListLite findCrl(CertificateInfo certificateInfo, DateTime signingTime)
        {
            //check for locally stored
            CrlStore crlStore = new CrlStore();
            WelvirexConfig.CopyConfig(this, crlStore);
            DateTime controlTime = signingTime;
            return crlStore.FindCrlFile(certificateInfo, controlTime);
        }

        /// <summary>
        /// OcspStore is looked up by certificate and time; null is returned when nothing matches.
        /// </summary>
        private BasicOCSPResponse findOcsp(CertificateInfo certificateInfo, DateTime signingTime)
        {
            //check for locally stored
            OcspStore ocspStore = new OcspStore();
            WelvirexConfig.CopyConfig(this, ocspStore);
            DateTime controlTime = signingTime;
            return ocspStore.GetOcsp(certificateInfo, controlTime);
        }

        /// <summary>
        /// Rebuilds the certificate references from the chain RootSource returns for the signer
        /// certificate. Each chain certificate's raw DER is converted to an OtherCertID, and the
        /// old attribute with this OID is replaced by the new one.
        /// </summary>
        internal void AddCertificateReferences(SignatureInfo signatureInfo)
        {
            CompleteCertificateRefs certRefs = new CompleteCertificateRefs();
            signatureInfo.RemoveUnsginedAttributes("1.2.840.113549.1.9.16.2.21");
            RootSource cs = new RootSource(signatureInfo);
            foreach (CertificateInfo info in cs.GetRootCertChain(signatureInfo.Certificate))
            {
                certRefs.Add((OtherCertID)(Welvirex.Asn1Utils.ArchiveFactory<OtherCertID>.CreateData(info.RawData)));
            }
            signatureInfo.AddUnsignedAttribute(new CompleteCertificateRefsAttr(certRefs).ToAsnAttribute());
        }
#endregion

#region "AddArchiveValues methods"
        public void AddArchiveValues(Document doc)
        {
            foreach (SignatureInfo sgnInfo in doc.SignatureInfos)
            {
                AddArchiveValues(sgnInfo);
            }
        }

        /// <summary>
        /// Unlike AddArchiveReferences followed by AddArchiveValues, this path runs no
        /// isAppropriateForArchive checks. It lets ArchiveCollector gather and insert everything at
        /// the given control time.
        /// </summary>
        public void AddArchiveReferencesAndValues(Document doc, DateTime controlTime)
        {
             foreach (SignatureInfo sgnInfo in doc.SignatureInfos)
            {
                AddArchiveReferencesAndValues(sgnInfo, controlTime);
            }
        }

        public void AddArchiveReferencesAndValues(SignatureInfo signatureInfo, DateTime controlTime)
        {
            CertificateInfo signerCert = signatureInfo.Certificate;
            // Both flags are passed to ArchiveCollector.FillValues unchanged; their meaning lies
            // in that class.
            bool rootsAreCollected = true;
            bool isArchete = true;

            List<CertificateRevocationDataMatcher> certAndRevHolder = new List<CertificateRevocationDataMatcher>();

            // The collector receives this.Config, so it gets DefaultConfig when none was set.
            ArchiveCollector archiveCollector = new ArchiveCollector(this.Config);

            // FillValues populates certAndRevHolder, and InsertValues then writes the collected
            // data into the signature; InsertValues only sees what FillValues put in the list.
            archiveCollector.FillValues(signerCert, controlTime, certAndRevHolder, rootsAreCollected, isArchete);  // archive occuring situation

            archiveCollector.InsertValues(signatureInfo, certAndRevHolder);
        }

        /// <summary>
        /// Adds ArchiveValues to SignatureInfo
        /// </summary>
        /// <param name="signatureInfo"></param>
        public void AddArchiveValues(SignatureInfo signatureInfo)
        {
            // Values are derived from existing references, so both reference attributes must
            // exist; a non-token signature must also already have a signature time stamp.
            if (signatureInfo.IsTimeStampSignatureInfo == true)
                isAppropriateForArchive(signatureInfo, ArchiveManager.CheckCertificateRefs
                    | ArchiveManager.CheckRevocationRefs);
            else
                isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureTimeStamp 
                    | ArchiveManager.CheckCertificateRefs
                    | ArchiveManager.CheckRevocationRefs);
            // Certificate values go in first because findReferencedCrl, called from
            // addRevocationValues, searches signatureInfo.CertificateValues for the CRL issuer's
            // certificate.
            addCertificateValues(signatureInfo);
            addRevocationValues(signatureInfo);
        }

        /// <summary>
        /// Adds ArchiveValues for TimeStampValues
        /// </summary>
        /// <param name="timeStampValues"></param>
        public void AddArchiveValues(TimeStampValues timeStampValues)
        {
            AddArchiveValues(timeStampValues.TimeStamp.SignatureInfos[0]);
        }

        public void AddArchiveReferencesAndValues(TimeStampValues timeStampValues, DateTime controlTime)
        {
            AddArchiveReferencesAndValues(timeStampValues.TimeStamp.SignatureInfos[0], controlTime);
        }

        /// <summary>
        /// Turns each revocation reference into the full revocation data. Each CRL reference is
        /// resolved through findReferencedCrl and each OCSP reference through the OcspStore by its
        /// producedAt time. Within each CrlOcspRef group, CRLs are appended before OCSP responses,
        /// so the values follow reference order group by group. Any unresolved reference throws
        /// before the attribute is added.
        /// </summary>
        private void addRevocationValues(SignatureInfo signatureInfo)
        {
            RevocationValues revVals = new RevocationValues();
            CompleteRevocationRefs revRefs = signatureInfo.RevocationReferences;

            string crlNum, crlIssuer;
            DateTime producedAt;
            CertificateList crl = null;
            BasicOCSPResponse ocsp = null;
            OcspStore ocspStore = new OcspStore();
            WelvirexConfig.CopyConfig(this, ocspStore);

            for (int i = 0; i < revRefs.Count; i++)
            {
                //Add all crls
                for (int j = 0; j < revRefs[i].Crlids.Crls.Count; j++)
                {
                    crlNum = Convert.ToBase64String(revRefs[i].Crlids.Crls[j].CrlIdentifier.CrlNumber.Encode());
                    crlIssuer = new NameParser(revRefs[i].Crlids.Crls[j].CrlIdentifier.Crlissuer).GetString("2.5.4.3")[0];

                    crl = findReferencedCrl(signatureInfo, revRefs[i].Crlids.Crls[j]);
                    if (crl == null)
                    {
                        throw new Exception(string.Format("Sil verisi bulunamadı: {0} CrlNo: {1}", crlIssuer, crlNum));
                    }

                    revVals.CrlVals.Add(crl);
                }

                //Add all ocsps
                for (int j = 0; j < revRefs[i].Ocspids.OcspResponses.Count; j++)
                {
                    producedAt = revRefs[i].Ocspids.OcspResponses[j].OcspIdentifier.ProducedAt.Value;
                    // OCSP responses are looked up by producedAt time alone, not by certificate.
                    ocsp = ocspStore.GetOcsp(producedAt);
                    if (ocsp == null)
                    {
                        throw new Exception(string.Format("Ocsp verisi bulunamadı: {0}", producedAt.ToLocalTime ()));
                    }
                    revVals.OcspVals.Add(ocsp);
                }
            }
            signatureInfo.AddUnsignedAttribute(new RevocationValuesAttr(revVals).ToAsnAttribute());
        }

        private CertificateList findReferencedCrl(SignatureInfo signatureInfo, CrlValidatedID crlRef)
        {
            CrlSource crlSource = new CrlSource(signatureInfo);
            WelvirexConfig.CopyConfig(this, crlSource);
            crlSource.Build(new CrlValidationFactory(signatureInfo, null));
            string crlIssuer = new NameParser(crlRef.CrlIdentifier.Crlissuer).GetString("2.5.4.3")[0];
            CertificateInfo crlIssuerCert = null;

            foreach (CertificateInfo cert in signatureInfo.CertificateValues)  
            {
                if(cert.GetIssuerName(NameType.RFC2554) == crlIssuer && !cert.IsRoot)
                {
                    crlIssuerCert = cert;
                    break;
                }
            }

            return crlSource.FindReferencedCrl(crlRef, crlIssuerCert);
        }

        /// <summary>
        /// Resolves every certificate reference back to its certificate through RootSource. Each
        /// certificate's raw DER is wrapped as an X509 Certificate in reference order. A reference
        /// that cannot be resolved throws before any attribute is added.
        /// </summary>
        private void addCertificateValues(SignatureInfo signatureInfo)
        {
            CertificateValues certVals = new CertificateValues();
            CompleteCertificateRefs certRefs = signatureInfo.CertificateReferences;

            OtherCertID certRef;
            CertificateInfo cert;
            RootSource rootSource = new RootSource(signatureInfo);

            for (int i = 0; i < certRefs.Count; i++)
            {
                certRef = certRefs[i];
                cert = rootSource.GetRootCert(certRef.IssuerSerial);

                if (cert == null)
                {
                    throw new Exception("Kök sertifika bulunamadı: " + 
                        new NameParser(certRef.IssuerSerial.Issuer[0].Value as Name).GetString());
                }
                certVals.Add((BelmeTo.X509.Certificate)(Welvirex.Asn1Utils.ArchiveFactory<BelmeTo.X509.Certificate>.CreateData(cert.RawData)));
            }
            signatureInfo.AddUnsignedAttribute(new CertificateValuesAttr(certVals).ToAsnAttribute());
        }

#endregion

#region "AddTimeStapm methods"
        
        /// <summary>
        /// Stamps every signature with the same handler, one Process call per signature.
        /// </summary>
        public void AddTimeStamp(Document doc, ITsHandler tsHandler, TimeStampType type)
        {
            foreach (SignatureInfo sgnInfo in doc.SignatureInfos)
            {
                AddTimeStamp(sgnInfo, tsHandler, type);
            }
        } 

        /// <summary>
        /// Chooses the bytes to stamp by type and hands them to the handler. The resulting token is
        /// stored as a time-stamp attribute, together with the exact bytes that were stamped. Types
        /// other than the four listed throw.
        /// </summary>
        public void AddTimeStamp(SignatureInfo signatureInfo, ITsHandler tsHandler, TimeStampType type)
        {
            #region --- get timestamp data ---

            byte[] dataToStamp;
            switch (type)
            {
                case TimeStampType.Signature:
                    dataToStamp = GetTimeStampDataForSignature(signatureInfo);
                    break;
                case TimeStampType.CAdES_X_T1:
                    dataToStamp = GetTimeStampDataForCAdES_X_T1(signatureInfo);
                    break;
                case TimeStampType.CAdES_X_T2:
                    dataToStamp = GetTimeStampDataForCAdES_X_T2(signatureInfo);
                    break;
                case TimeStampType.Archive:
                    dataToStamp = GetTimeStampDataForArcihve(signatureInfo);
                    break;
                default:
                    throw new Exception("Zaman damgası eklenemiyor. Tip: " + type.ToString());
            }

            #endregion

            tsHandler.Data = dataToStamp;

            // When the handler has no digestor, a SHA-1 digestor is assigned to the caller's
            // handler object, so it remains set for later calls that reuse the handler.
            if (tsHandler.Digestor == null)
            {
                tsHandler.Digestor = new DotNetSha1Digestor();
            }

            // A non-OK result from the time-stamp service becomes a TimestampingException that
            // carries the handler's message.
            Result r = tsHandler.Process();
            if (r.Code != ResultCode.OK)
            {
                throw new TimestampingException("Zaman damgası alınamadı: " + r.Message);
            }

            // The factory is given the stamp type so the attribute it creates matches the kind of
            // stamp requested.
            TimeStampAttr tsAttr = ZalneRio.TimeStampAttributeFactory.CreateInstance(tsHandler.GetAttributeValue(), type);

            signatureInfo.AddTimeStampAttribute(tsAttr, type, dataToStamp);
        }

        public void AddTimeStamp(TimeStampValues timeStamp, ITsHandler tsHandler, TimeStampType type)
        {
            AddTimeStamp(timeStamp.TimeStamp.SignatureInfos[0], tsHandler, type);
        }
#endregion

#region "method that return data to timestamp"

        /// <summary>
        /// The raw signature value is both the stamped data for a signature time stamp and the
        /// first part of the CAdES-X T1 data.
        /// </summary>
        internal byte[] GetTimeStampDataForSignature(SignatureInfo signatureInfo)
        {
            return signatureInfo.SignatureValue;
        }

        /// <summary>
        /// Concatenates the signature value, the GetValue of the encoded signature time-stamp
        /// attribute, and the full CAdES-X T2 data. BinaryWriter.Write(byte[]) writes raw bytes
        /// with no length prefix, so the result is a plain concatenation. The T2 call repeats its
        /// own checks, so the reference attributes must exist here as well.
        /// </summary>
        internal byte[] GetTimeStampDataForCAdES_X_T1(SignatureInfo signatureInfo)
        {
            isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureTimeStamp);
            MemoryStream ms = null;
            BinaryWriter bw = null;

            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);

                //Data
                byte[] data = GetTimeStampDataForSignature(signatureInfo);
                bw.Write(data);

                //First Time-Stamp
                TimeStampAttr tsAttr = new TimeStampAttr(signatureInfo.GetSignatureTimeStamp().GetTokenBytes());
                data = AsnType.GetValue (tsAttr.ToAsnAttribute().Encode());
                bw.Write(data);

                //CAdES-T2
                bw.Write(GetTimeStampDataForCAdES_X_T2(signatureInfo));

                // ToArray is taken inside try, before the finally block closes the writer and
                // stream.
                data = ms.ToArray();

                return data;
            }
            finally
            {
                if (bw != null)
                    bw.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Concatenates the GetValue of the encoded attributes with OIDs 2.21 and 2.22, in that
        /// order. These are the same OIDs the reference methods above replace. Changing the order
        /// changes the stamped bytes.
        /// </summary>
        internal byte[] GetTimeStampDataForCAdES_X_T2(SignatureInfo signatureInfo)
        {
            isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureTimeStamp
                | ArchiveManager.CheckCertificateRefs
                | ArchiveManager.CheckRevocationRefs);
            MemoryStream ms = null;
            BinaryWriter bw = null;

            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);

                //CertReferences
                byte[] data = signatureInfo.GetUnsignedAttribute("1.2.840.113549.1.9.16.2.21").Encode();
                data = AsnType.GetValue(data);
                bw.Write(data);

                //RevocationReferences
                data = signatureInfo.GetUnsignedAttribute("1.2.840.113549.1.9.16.2.22").Encode();
                data = AsnType.GetValue(data);
                bw.Write(data);

                return ms.ToArray();
            }
            finally
            {
                if (bw != null)
                    bw.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Concatenates the encoded EncapContentInfo, the certificate set and the CRL set (each
        /// only when non-empty), and the GetValue of the encoded SignerInfo.
        /// GetTimeStampDataForArcihveValidation rebuilds the same layout, so the two must change
        /// together or a stamp will no longer verify. A time-stamp token's own SignatureInfo is
        /// exempt from the signature time-stamp check.
        /// </summary>
        internal byte[] GetTimeStampDataForArcihve(SignatureInfo signatureInfo)
        {
            if (signatureInfo.IsTimeStampSignatureInfo == true)
                isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureLevel
                    | ArchiveManager.CheckCertificateRefs
                    | ArchiveManager.CheckRevocationRefs
                    | ArchiveManager.CheckCertificateVals
                    | ArchiveManager.CheckRevocationVals);
            else
                isAppropriateForArchive(signatureInfo, ArchiveManager.CheckSignatureTimeStamp
                    | ArchiveManager.CheckSignatureLevel 
                    | ArchiveManager.CheckCertificateRefs
                    | ArchiveManager.CheckRevocationRefs
                    | ArchiveManager.CheckCertificateVals
                    | ArchiveManager.CheckRevocationVals);
            MemoryStream ms = null;
            BinaryWriter bw = null;

            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);

                //EncapCont
                bw.Write((signatureInfo.AsnSignedData.EncapContentInfo.Encode()));
                //Certs
                if (signatureInfo.AsnSignedData.Certificates.Count > 0)
                {
                    bw.Write(signatureInfo.AsnSignedData.Certificates.Encode());
                }
                //Crls
                if (signatureInfo.AsnSignedData.Crls.Count > 0)
                {
                    bw.Write(signatureInfo.AsnSignedData.Crls.Encode());
                }
                //SignerInfo
                bw.Write(AsnType.GetValue(signatureInfo.GetEncodedSignerInfo()));

                //Result
                return ms.ToArray();
            }
            finally
            {
                if (bw != null)
                    bw.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Rebuilds the archive layout as it stood when the given archive stamp was made. The
        /// signer info is taken from removeNewArcihves, which drops that stamp and any later ones.
        /// The other parts follow GetTimeStampDataForArcihve exactly.
        /// </summary>
        internal byte[] GetTimeStampDataForArcihveValidation(SignatureInfo signatureInfo, TimeStampValues archiveTimeStamp)
        {
            MemoryStream ms = null;
            BinaryWriter bw = null;

            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);

                //EncapCont
                bw.Write((signatureInfo.AsnSignedData.EncapContentInfo.Encode()));
                //Certs
                if (signatureInfo.AsnSignedData.Certificates.Count > 0)
                {
                    bw.Write(signatureInfo.AsnSignedData.Certificates.Encode());
                }
                //Crls
                if (signatureInfo.AsnSignedData.Crls.Count > 0)
                {
                    bw.Write(signatureInfo.AsnSignedData.Crls.Encode());
                }
                //SignerInfo
                bw.Write(AsnType.GetValue(removeNewArcihves(signatureInfo, archiveTimeStamp)));

                //Result
                return ms.ToArray();
                
            }
            finally
            {
                if (bw != null)
                    bw.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Decodes a copy of the signer info and drops every attribute with either OID whose token
        /// time is at or after the reference stamp's time. The &gt;= comparison also drops the
        /// reference stamp itself, and earlier stamps stay because they were part of the data it
        /// covered. The SignatureInfo itself is not changed.
        /// </summary>
        private byte[] removeNewArcihves(SignatureInfo signatureInfo, TimeStampValues archiveTimeStamp)
        {
            SignerInfo si = new SignerInfo();
            si.Decode(signatureInfo.GetEncodedSignerInfo());
            UnsignedAttributes ua = si.UnsignedAttrs;
            for (int i = 0; i < ua.Count; i++)
            {
                if (ua[i].Type.Value == "1.2.840.113549.1.9.16.2.27" || ua[i].Type.Value == "1.2.840.113549.1.9.16.2.48")
                {
                    TimeStampToken tst = new TimeStampToken();
                    tst.Decode(ua[i].Values[0].Encode());
                    TimeStampValues tsVal = new TimeStampValues(tst, null);
                    if (tsVal.Time >= archiveTimeStamp.Time)  // remove only the newer time stamp(s)
                    {
                        // i-- keeps the index on the element that shifted into this slot: with [A,
                        // B, C] and B removed at i = 1, i becomes 0, then the loop's i++ makes it
                        // 1, which is now C.
                        ua.RemoveAt(i--);
                    }
                }
            }
            return si.Encode();
        }
#endregion

#region "Helper functions"
        /// <summary>
        /// Throws on the first missing attribute among those selected by checkOptions, testing the
        /// flags in the listed order; with checkOptions 0 nothing is checked. A flag with no
        /// matching test below has no effect.
        /// </summary>
        private void isAppropriateForArchive(SignatureInfo signatureInfo, int checkOptions)
        {
            if ((checkOptions & CheckSignatureTimeStamp) != 0 && signatureInfo.GetSignatureTimeStamp() == null)
            {
                throw new Exception("İmza zaman damgasi yer almıyor!");
            }

            if ((checkOptions & CheckCertificateRefs) != 0 && signatureInfo.CertificateReferences == null)
            {
                throw new Exception("Sertifika referansları yer almıyor!");
            }

            if ((checkOptions & CheckRevocationRefs) != 0 && signatureInfo.RevocationReferences == null)
            {
                throw new Exception("İptal verisi referansları yer almıyor!");
            }

            if ((checkOptions & CheckCertificateVals) != 0 && signatureInfo.CertificateValues == null)
            {
                throw new Exception("Sertifika değerleri yer almıyor!");
            }

            if ((checkOptions & CheckRevocationVals) != 0 && signatureInfo.RevocationValues == null)
            {
                throw new Exception("İptal değerleri yer almıyor!");
            }

            if ((checkOptions & CheckCAdES_T1_TimeStamp) != 0 && signatureInfo.GetCAdES_T1_TimeStamp() == null)
            {
                throw new Exception("İmza ve referanslar zamandamgası yer almıyor!");
            }

            if ((checkOptions & CheckCAdES_T2_TimeStamp) != 0 && signatureInfo.GetCAdES_T2_TimeStamp() == null)
            {
                throw new Exception("Referanslar zamandamgası yer almıyor!");
            }
        }

        /// <summary>
        /// Two byte arrays are treated as equal when the Base64 strings of their SHA-1 digests
        /// match; a fresh digestor is created for each side.
        /// </summary>
        private bool areEqual(byte[] data1, byte[] data2)
        {
            return (Convert.ToBase64String(new DotNetSha1Digestor().Digest(data1)) ==
                Convert.ToBase64String(new DotNetSha1Digestor().Digest(data2)));
        }
        #endregion

#region "IConfigurable methods"
        /// <summary>
        /// The getter returns DefaultConfig without storing it while no config is set; assigning
        /// null restores that fallback.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                if (this.config == null)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                return this.config;
            }
            set
            {
                this.config = value;
            }
        }
#endregion
    }
}
