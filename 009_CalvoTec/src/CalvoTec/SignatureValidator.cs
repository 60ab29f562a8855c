using System;
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec
{
    /// <summary>
    /// İmzanın geçerli olup olmadığını denetler.
    /// </summary>
    public class SignatureValidator : IConfigurable
    {
        private WelvirexConfig config;

        /// <summary>
        /// Doğrulama için gerekli ayarları görüntüler.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                if (config == null) return WelvirexConfig.DefaultConfig;
                return config;
            }
            set
            {
                config = value;
            }
        }

        private SignatureInfo signature;

        private bool validateSerialSignatures;

        /// <summary>
        /// Eğer signature serial bir imza ise, seri imzaların da kontrol edilmesini belirler. 
        /// Default true
        /// </summary>
        public bool ValidateSerialSignatures
        {
            get
            {
                return validateSerialSignatures;
            }
            set
            {
                validateSerialSignatures = value;
            }
        }

        /// <summary>
        /// Kullanılan yapıcı.
        /// </summary>
        /// <param name="signature">Geçerlilik kontrolü yapılacak imza. PKCS7SignatureInfo ya da XMLSignatureInfo 
        /// turunde olabilir.</param>
        public SignatureValidator(SignatureInfo signature)
        {
            this.signature = signature;
            validateSerialSignatures = true;
        }

        
        /// <summary>
        /// İmza hakkında gerekli doğrulamaları yapar.
        /// </summary>
        /// <returns>Doğrulama Result ını döndürür.</returns>
        public virtual Result Validate(IVerificationProvider verifier)
        {

            // The result starts as Ok and its code follows the worst inner result added, so each
            // check below is read back through res.Code.
            Result res = new Result(this, ResultCode.Ok);

            #region İmzanın doğrulanması

            // İmzayı kripto tarafında geçerliliğini kontrol eder.
            res.AddInnerResult(signature.Verify(verifier));

            // Any non-Ok code from the cryptographic check stops validation here; timestamps and
            // certificates are not examined for a signature whose bytes do not verify.
            if (res.Code != ResultCode.Ok)
            {
                res.Message = "İmza kriptografik olarak geçersiz!";
                return res;
            }

            #endregion

            #region Zaman damgalarinin dogrulanmasi

            // The signing time is read before the timestamp checks and is the date the signer's
            // certificate is validated against below.
            DateTime signingTime = signature.GetSigningTime();    // Zaman damgasi kotrollerinde kullanilir.

            // Zaman damgalarinin kontrolu

            res.AddInnerResult(validateTimeStamps(signature, verifier));

            // Zaman damgalarinin dogrulanmasi sonrasinda code kontrol edilir.

            if (res.Code == ResultCode.Failed)
            {
                res.Message = "İmza zaman damgası/damgaları geçersiz!";
                return res;
            }
            else if (res.Code == ResultCode.INTERNAL_ERROR)
            {
                res.Message = "İmza zaman damgası/damgaları kontrolü tamamlanamadı!";
                return res;
            }

            #endregion

            #region Sertifikanin dogrulanmasi

            // İmzayı kimin attığı bilgisi ve sertifikası
            CertificateTypeAndInfo typedCert =
                new CertificateTypeAndInfo(CertificateType.SigningCertificate, signature.Certificate);

            // The certificate chain is checked at the signing time, not at the current time.
            CertificateValidator certValidator = new CertificateValidator(signingTime, signature);

            // Copies this validator's configuration so the certificate check runs with the same
            // settings.
            WelvirexConfig.CopyConfig(this, certValidator);

            //// Sertifikanin dogrulanmasi
            res.AddInnerResult(certValidator.Validate(typedCert));

            // Sertifika dogrulamaninin sonucu kontrol edilir
            if (res.Code == ResultCode.INTERNAL_ERROR)
            {
                res.Message = "Sertifika doğrulama işlemi tamamlanamadı!";
                return res;
            }
            else if (res.Code == ResultCode.Failed)
            {
                res.Message = "Sertifika geçersiz!";
                return res;
            }

            #endregion

            #region Seri imzalarin kontrolu

            // Inner signatures are validated recursively with fresh validators, except for signed
            // PDFs; the first one that is not Ok stops the rest, so its code is the final code.
            if (validateSerialSignatures && signature.SignatureType != SignatureType.SignedPDF) // Eger imza seri bir imza ise
            {
                SignatureValidator sigValidator = null;
                foreach (SignatureInfo sigInfo in signature.SignatureInfos)
                {
                    sigValidator = new SignatureValidator(sigInfo);
                    WelvirexConfig.CopyConfig(this, sigValidator);
                    res.AddInnerResult(sigValidator.Validate(verifier));
                    if (res.Code != ResultCode.Ok)
                    {
                        break;
                    }
                }
            }

            #endregion

            // The success message is set only if every step, including inner signatures, stayed
            // Ok.
            if (res.Code == ResultCode.Ok)
            {
                res.Message = "İmza kriptografik olarak geçerli. İmzacı sertifika geçerli.";
            }

            return res;
        }

        /// <summary>
        /// Automatically detects and initiates timestamp validation.
        /// </summary>
        private Result validateTimeStamps(SignatureInfo signatureInfo, IVerificationProvider verifier)
        {
                // Always validates every timestamp; the archive-only path below is not called from
                // here.
                return validateAllTimeStamps(signatureInfo, verifier);
        }

        /// <summary>
        /// SignedData içindeki (CAdES-A'da olduğu gibi) en son arşiv zaman damgasını ya da 
        /// PDF'te (PAdES-A'da olduğu gibi) 
        /// belgenin güncel halindeki en son zaman damgasını  doğrular.
        /// </summary>
        private Result validateLatestArchiveTimeStamp(SignatureInfo signatureInfo, IVerificationProvider verifier)
        {
            //Searches the topmost archive TS
            TimeStampValues latestTimeStamp = signatureInfo.GetLatestArchiveTimeStamp();
            // Throws rather than returning a result when no archive timestamp exists.
            if (latestTimeStamp == null)
            {
                throw new Exception("Arşiv imzası üzerinde arşiv zaman damgası bulunamadı!");
            }
            return validateTimeStamp(latestTimeStamp, verifier);
        }

        /// <summary>
        /// SignedData içindeki ya da PDF'in güncel halindeki bütün zaman damgalarını sırayla doğrular.
        /// </summary>
        private Result validateAllTimeStamps(SignatureInfo signatureInfo, IVerificationProvider verifier)
        {
            // With no timestamps the result stays Ok and only the message changes, so an
            // untimestamped signature passes this stage.
            Result resultTree = new Result(this, ResultCode.Ok);

            foreach (TimeStampValues timeStamp in signatureInfo.TimeStamps)
            {
                resultTree.AddInnerResult(validateTimeStamp(timeStamp, verifier));
            }

            if (signatureInfo.TimeStamps.Count > 0)
            {
                resultTree.Message = "Zaman damgaları kontrol ediliyor...";
            }
            else
            {
                resultTree.Message = "İmza/Zaman damgası İmzası üzerinde (başka) zaman damgası yer almıyor.";
            }
            return resultTree;
        }

        /// <summary>
        /// Validates specified timestamp and timestamps embedded in its signature.
        /// </summary>
        private Result validateTimeStamp(TimeStampValues timeStamp, IVerificationProvider verifier)
        {
            //Finds the next level timestamp
            DateTime tsControlTime = timeStamp.Time;
            // The timestamp's certificate is checked at the time of the earliest higher-level
            // timestamp covering it, or at its own time when none exists.
            TimeStampValues nextLevelTS = GetFirstTSAfterThis(timeStamp);
            if (nextLevelTS != null)
            {
                tsControlTime = nextLevelTS.Time;
            }

            // The control time is converted to local time before validation.
            TimeStampValidator tsval = new TimeStampValidator(timeStamp, tsControlTime.ToLocalTime());
            WelvirexConfig.CopyConfig(this, tsval);

            Result resultTree = tsval.Validate(verifier);

            // Any failure of this timestamp is reported as INTERNAL_ERROR, not Failed, so the
            // caller shows "could not be completed" rather than "invalid".
            if (resultTree.Code != ResultCode.Ok)
            {
                resultTree.Code = ResultCode.INTERNAL_ERROR;
                return resultTree;
            }

            // Recurses into timestamps nested in the timestamp's own signature; only the first
            // signature info is used, so the list must not be empty.
            resultTree.AddInnerResult(validateTimeStamps(timeStamp.TimeStamp.SignatureInfos[0], verifier));

            if (resultTree.Code == ResultCode.INTERNAL_ERROR)
            {
                resultTree.Message = "Zaman damgası kontrolü tamamlanamadı!";
            }
            else if (resultTree.Code == ResultCode.Failed)
            {
                // A Failed nested timestamp is also turned into INTERNAL_ERROR.
                resultTree.Code = ResultCode.INTERNAL_ERROR;
                resultTree.Message = "Zaman damgası geçersiz!";
            }
            else
            {
                resultTree.Message = "Zaman damgası geçerli!";
            }
            return resultTree;
        }

        /// <summary>
        /// Finds the next level timestamp.
        /// </summary>
        private TimeStampValues GetFirstTSAfterThis(TimeStampValues timeStamp)
        {
            // Keeps the earliest next-level timestamp among the signature's timestamps; the first
            // candidate must be later than the given one, but later replacements are compared only
            // with the current candidate.
            TimeStampValues controlTS = null;
            // Searches the top-level signature's timestamps even when called for a nested
            // timestamp.
            foreach (TimeStampValues ts in signature.TimeStamps)
            {
                if (IsNextLevelTS(timeStamp, ts))
                {
                    if (controlTS == null)
                    {
                        if (timeStamp.Time < ts.Time)
                        {
                            controlTS = ts;
                        }
                    }
                    else
                    {
                        if (controlTS.Time > ts.Time)
                        {
                            controlTS = ts;
                        }
                    }
                }
            }

            return controlTS;
        }

        /// <summary>
        /// Determines if the second timestamp is of the upper level
        /// </summary>
        private bool IsNextLevelTS(TimeStampValues ts1, TimeStampValues ts2)
        {
            // Level order: a timestamp of the first OID is followed by any of the four listed
            // OIDs; those four are followed only by the last two. Any other OID has no next level.
            string oid = ts2.TimeStamp.Oid;
            switch (ts1.TimeStamp.Oid)
            {
                case "1.2.840.113549.1.9.16.2.14":
                    if (oid == ("1.2.840.113549.1.9.16.2.25") ||
                        oid == ("1.2.840.113549.1.9.16.2.26") ||
                        oid == ("1.2.840.113549.1.9.16.2.48") ||
                        oid == ("1.2.840.113549.1.9.16.2.27"))
                    {
                        return true;
                    }
                    break;
                case "1.2.840.113549.1.9.16.2.25" :
                case "1.2.840.113549.1.9.16.2.26" :
                case "1.2.840.113549.1.9.16.2.27" :
                case "1.2.840.113549.1.9.16.2.48" :
                    if ( oid == ("1.2.840.113549.1.9.16.2.27") ||
                         oid == ("1.2.840.113549.1.9.16.2.48") )
                    {
                        return true;
                    }
                    break;
                default :
                    break;
            }
            return false;
        }

    }
}
