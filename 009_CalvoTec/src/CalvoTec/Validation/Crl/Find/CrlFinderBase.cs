/*
 * Picks, from a list of candidate CRLs, the one that fits the certificate under check at the
 * signature's control time. For non-XML signature infos of type ESC, any ESX variant or ESA, the
 * candidates are first narrowed to the CRL whose issuer and hash match the CRL reference stored in
 * the signature for this certificate. The remaining CRLs are then scanned for one issued by the
 * certificate's issuer whose validity window fits the control time. The first match is returned
 * encoded in Data; any miss is reported as a NonCriticalError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.Extras;
using BelmeTo.ESF;
using ZalneRio;
using ZalneRio.Config;
using Utils = ZalneRio.Utils;

namespace CalvoTec.Validation.Crl.Find
{
    public abstract class CrlFinderBase : FinderBase<CertificateListLite>
    {
        protected override SearchResult search(List<CertificateListLite> crls)
        {
            SearchResult result = new SearchResult();
            result.Result = new Result(this, ResultCode.Success);

            // The control time is the instant against which every CRL's ThisUpdate and NextUpdate
            // are compared; when it is absent, no CRL can be chosen.
            DateTime? controlTime = this.signatureInfo.GetControlTime();
            // The encoded issuer DN of the certificate is compared byte for byte with each CRL's
            // issuer.
            byte[] issuerDn = certificate.ToAsnCertificate().TbsCertificate.Issuer.Encode();
            bool codeIssuerResult = false;
            // foundCrls starts as the full candidate list and is replaced only for the
            // reference-bearing signature types below.
            List<CertificateListLite> foundCrls = crls;

            if (!(this.signatureInfo is XmlSignatureInfo) && !(this.signatureInfo is XmlTimeStampSignatureInfo))
            {

                switch (this.signatureInfo.SignatureType)
                {
                    case SignatureType.ESC:
                    case SignatureType.ESX_L:
                    case SignatureType.ESX_L_T1:
                    case SignatureType.ESX_L_T2:
                    case SignatureType.ESX_T1:
                    case SignatureType.ESX_T2:
                    case SignatureType.ESA:
                        foundCrls = new List<CertificateListLite>();

                        var crlOcspRefList = SignatureInfo.CrlOcspReferences;

                        if (crlOcspRefList == null || crlOcspRefList.Count < 1)
                        {
                            result.Result = ResultReturner.ReturnFailed(result.Result, "Imza Dahilinde İptal Referansları Bulunamadı!", ResultCode.NonCriticalError);
                            return result;
                        }

                        CRLListID cvID = null;

                        // The signer's own certificate uses the first revocation reference entry,
                        // and a certificate at reference index i uses entry i + 1. For example, a
                        // certificate at reference index 0 reads entry 1, so a list holding a
                        // single entry fails the count check below.
                        if (SignatureInfo.Certificate.Equals(this.certificate))
                            cvID = crlOcspRefList[0].Crlids;
                        else
                        {
                            int index = SignatureInfo.GetCertificateReferenceIndexFor(this.certificate);

                            if (index == -1)
                            {
                                result.Result = ResultReturner.ReturnFailed(result.Result, "Imza Dahilinde Sertifika İçin Referans Bulunamadı!", ResultCode.NonCriticalError);
                                return result;
                            }

                            if (crlOcspRefList.Count <= index + 1)
                            {
                                result.Result = ResultReturner.ReturnFailed(result.Result, "Imza Dahilinde Sertifika Indexine Karşılık Referans Bulunmuyor!", ResultCode.NonCriticalError);
                                return result;
                            }

                            cvID = crlOcspRefList[index + 1].Crlids;
                        }

                        if (cvID == null || cvID.Crls == null || cvID.Crls.Count < 1)
                        {
                            result.Result = ResultReturner.ReturnFailed(result.Result, "Sertifikaya İlişkin CRL Referansı Bulunmuyor!", ResultCode.NonCriticalError);
                            return result;
                        }

                        // Only the first CRL reference is used. The loop stops at the first
                        // candidate whose issuer DN and hash both match it.
                        OtherHash hash = cvID.Crls[0].CrlHash;

                        byte[] crlIssuerDn = cvID.Crls[0].CrlIdentifier.Crlissuer.Encode();
                        foreach (var crl in crls)
                        {
                            byte[] tempCrlIssuer = crl.TbsCertList.Issuer.Encode();

                            if (Utils.AreEqual(crlIssuerDn, tempCrlIssuer))
                            {
                                // Compare hash values.

                                if (Utils.CheckReference(hash, crl.Encode()).Code == ResultCode.Success)
                                {
                                    foundCrls.Add(crl);
                                    break;
                                }
                            }
                        }

                        // With no candidates at all, the empty foundCrls is reported by the
                        // general check below instead of here.
                        if (crls.Count > 0)
                        {
                            if (foundCrls == null || foundCrls.Count < 1)
                            {
                                result.Result = ResultReturner.ReturnFailed(result.Result, "Imza Dahilinde Sertifika İçin Referans değeri ile CRL Verisi Eşleştirilemedi!", ResultCode.NonCriticalError);
                                return result;
                            }
                        }

                        break;
                }
            }

            if (foundCrls == null || foundCrls.Count < 1)
            {
                result.Result = ResultReturner.ReturnFailed(result.Result, "Sertifikaya Uygun CRL Verisi Bulunamadı!", ResultCode.NonCriticalError);
                return result;
            }

            string msg = "İmzalama tarihine ilişkin sil bulunamadı!";
            // Without a control time, no CRL is tried and the default message is reported.
            if (controlTime.HasValue && controlTime != null)
            {
                foreach (var singleCrl in foundCrls)
                {
                    codeIssuerResult = Utils.AreEqual(singleCrl.TbsCertList.Issuer.Encode(), issuerDn);
                    if (codeIssuerResult)
                    {
                        // The CRL must still be valid at the control time, which requires control
                        // time < NextUpdate; a CRL whose NextUpdate equals the control time is
                        // rejected.
                        if (Utils.CompareDateTime(controlTime.Value, singleCrl.TbsCertList.NextUpdate.Value) < 0)
                        {
                            bool isEligible = false;
                            // A list published before or at the control time is always eligible.
                            if (Utils.CompareDateTime(controlTime.Value, singleCrl.TbsCertList.ThisUpdate.Value) >= 0)
                                isEligible = true;
                            else if (Utils.CompareDateTime(controlTime.Value, singleCrl.TbsCertList.ThisUpdate.Value) < 0
                                && (config.AcceptLaterCRL || Utils.CompareDateTime(controlTime.Value.AddDays(1), singleCrl.TbsCertList.ThisUpdate.Value) > 0))
                            {
                                // Reached when the CRL was issued after the control time, but
                                // AcceptLaterCRL is set or the issue came less than one day later.
                                // Example: with control time 10:00 and ThisUpdate 09:00 the next
                                // day, 10:00 next day > 09:00, so the CRL passes; a ThisUpdate of
                                // 11:00 the next day does not.
                                isEligible = true;
                            }
                            else if (certificate.IsSubOrMainRoot)
                            {
                                // Root and sub-root certificates accept a CRL issued any time
                                // after the control time, as long as the control time is still
                                // before NextUpdate.
                                isEligible = true;
                            }
                            else
                            {
                                // msg keeps only the reason of the last rejected CRL, because each
                                // rejection overwrites it.
                                msg = "SİL'in geçerlilik Başlangıç Tarihi Kontrol Tarihine Uygun Değil";
                            }

                            if (isEligible)
                            {
                                result.Data = singleCrl.Encode();
                                // Code and Message are set on the existing result object instead
                                // of on a new one.
                                result.Result.Code = ResultCode.Success;
                                result.Result.Message = string.Format("İmzalama tarihine ilişkin sil bulundu: [{0}] | İmzalama Tarihi: {1} | Sil Yayınlanma Tarihi: {2} | Sonraki Sil Yayınlanma Tarihi: {3}",
                                    certificate.GetSubjectName(NameType.CommonName),
                                    controlTime.Value.ToLocalTime().ToString(),
                                    singleCrl.TbsCertList.ThisUpdate.Value.ToLocalTime().ToString(),
                                    singleCrl.TbsCertList.NextUpdate.Value.ToLocalTime().ToString());
                                return result;
                            }
                        }
                        else
                        {
                            msg = "SİL'in son geçerlilik tarihi kontrol zamanından önce";
                        }
                    }
                    else
                    {
                        msg = "SİL'i imzalayan sertifika ile ESHS sertifikası uyuşmuyor.";
                    }
                }
            }

            // codeIssuerResult is set only inside the loop, which runs only with a control time,
            // so controlTime.Value exists here. The extra details come from crls[0], the single
            // original candidate.
            if (codeIssuerResult && crls.Count == 1)
            {
                msg += string.Format(" [{0}] | İmzalama Tarihi: {1} | Sil Yayınlanma Tarihi: {2} | Sonraki Sil Yayınlanma Tarihi: {3}",
                    certificate.GetSubjectName(NameType.CommonName),
                    controlTime.Value.ToLocalTime().ToString(),
                    crls[0].TbsCertList.ThisUpdate.Value.ToLocalTime().ToString(),
                    crls[0].TbsCertList.NextUpdate.Value.ToLocalTime().ToString());
            }

            result.Result = ResultReturner.ReturnFailed(result.Result, msg, ResultCode.NonCriticalError);
            return result;
        }

        private bool isOcspSigningCert(CertificateInfo certificate)
        {
            ExtendedKeyUsageCheck ekuCheck = new ExtendedKeyUsageCheck(ExtKeyUsageType.OCSPSigning);

            return ekuCheck.Process(certificate).Code == ResultCode.Success;
        }

        /// <summary>
        /// The certificate to find a CRL for: the signer's certificate unless FindArg is set, in
        /// which case one is built from FindArg.
        /// </summary>
        protected virtual CertificateInfo certificate
        {
            get
            {
                return FindArg == null ? signatureInfo.Certificate : new CertificateInfo(FindArg);
            }
        }

        protected CrlFinderBase(SignatureInfo signatureInfo) : base(signatureInfo)
        {

        }
    }
}
