using System;
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec
{
    /// <summary>
    /// Bu classtan türeyen paket içindeki imzaların doğrulanmasında kullanılır.
    /// </summary>
    public class XmlSignatureValidator : IConfigurable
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
        public XmlSignatureValidator(SignatureInfo signature)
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

        	// The code follows the worst inner result, so every stage reads res.Code after adding.
        	Result res = new Result(this, ResultCode.Ok);

            #region İmzanın doğrulanması

            // İmzayı kripto tarafında geçerliliğini kontrol eder.
            res.AddInnerResult(signature.Verify(verifier));

            // A signature that does not verify cryptographically ends validation here.
            if (res.Code != ResultCode.Ok)
            {
                res.Message = "İmza kriptografik olarak geçersiz!";
                return res;
            }

            #endregion

            #region Zaman damgalarinin dogrulanmasi

            // The signer's certificate below is checked at this time.
            DateTime signingTime = signature.GetSigningTime();	// Zaman damgasi kotrollerinde kullanilir.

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

            // XML signatures use the XML certificate validator, which skips already validated
            // certificates.
            XmlCertificateValidator certValidator = new XmlCertificateValidator( signingTime, signature);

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

            // Inner signatures are validated with the general SignatureValidator, not this XML
            // one; their failures only affect the final code.
            if (validateSerialSignatures && signature.SignatureType != SignatureType.SignedPDF ) // Eger imza seri bir imza ise
            {
                SignatureValidator sigValidator = null;
                foreach (SignatureInfo sigInfo in signature.SignatureInfos)
                {
                    sigValidator = new SignatureValidator(sigInfo);
                    WelvirexConfig.CopyConfig(this, sigValidator);
                    res.AddInnerResult(sigValidator.Validate(verifier));
                }
            }

            #endregion

        	if(res.Code == ResultCode.Ok)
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
            // Always checks all timestamps; the archive-only method is unused here.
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
            // A missing archive timestamp throws instead of returning a result.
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
            //Finds the signature info of upper level TS (for the ocsp reference check do this).            
            TimeStampValues upperLevelTS = signature.GetFirstTimeStampAfter(timeStamp);
            // With no later timestamp the current time is the control time and this one is marked
            // as the last.
            DateTime tsControlTime = DateTime.Now;
            bool lastTS = true;
            if(upperLevelTS != null) {
                tsControlTime = upperLevelTS.Time;
                lastTS = false;
            }
            // The XML node cast requires the signature to be an XmlSignatureInfo.
            XmlTimeStampSignatureInfo sigParentTS = new XmlTimeStampSignatureInfo(timeStamp.CertInfo, tsControlTime,
                (signature as XmlSignatureInfo).GetXmlNode());
            sigParentTS.IsLastTS = lastTS;
            sigParentTS.setControlTime(tsControlTime);

            XmlTimeStampValidator tsval = new XmlTimeStampValidator(timeStamp, sigParentTS);
            WelvirexConfig.CopyConfig(this, tsval);

            Result resultTree = tsval.Validate(verifier);

            // A failing timestamp is returned with its own code, not turned into Error as in
            // SignatureValidator.
            if (resultTree.Code != ResultCode.Ok)
            {
                return resultTree;
            }

            // Recurses into timestamps inside the timestamp token; its first signature info must
            // exist.
            resultTree.AddInnerResult(validateTimeStamps(timeStamp.TimeStamp.SignatureInfos[0], verifier));

            if (resultTree.Code == ResultCode.INTERNAL_ERROR)
            {
                resultTree.Message = "Zaman damgası kontrolü tamamlanamadı!";
            }
            else if (resultTree.Code == ResultCode.Failed)
            {
                resultTree.Message = "Zaman damgası geçersiz!";
            }
            else
            {
                resultTree.Message = "Zaman damgası geçerli!";
            }
            return resultTree;
        }
    }
}
