/*
 * Checks a whole signed document: each signature is validated in turn by its own
 * SignatureValidator, which carries this validator's configuration, and the first non-successful
 * result ends the loop. The summary message is then chosen from the final code: success,
 * INTERNAL_ERROR as incomplete, and anything else as invalid.
 */
using ZalneRio;
using ZalneRio.Config;
using System;

namespace CalvoTec
{
    public class DocumentValidator : IConfigurable
    {
        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            get { return config ?? WelvirexConfig.DefaultConfig; }
            set { config = value; }
        }

        public Result Validate(Document document, IVerificationProvider verifier)
        {
            Result result = new Result("DocumentValidator", ResultCode.SUCCESSFUL);
            try
            {
                // An unsigned document fails before any signature is looked at.
                if (!document.IsSigned)
                {
                    return ResultReturner.ReturnFailed(result, "Doğrulanacak veri imzalı değil. SONUÇ : BAŞARISIZ.");
                }

                SignatureValidator validator = null;
                foreach (SignatureInfo info in document.SignatureInfos)
                {
                    validator = new SignatureValidator(info);
                    WelvirexConfig.CopyConfig(this, validator);
                    result.AddInnerResult(validator.Validate(verifier));
                    if (result.Code != ResultCode.SUCCESSFUL)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while validating becomes a failed result carrying the
                // exception message, and the summary messages below are skipped.
                return ResultReturner.ReturnFailed(result, String.Format("İmzalı Veri Doğrulama Sırasında Hata Oluştu. Hata : {0} SONUÇ : BAŞARISIZ.", ex.Message));
            }
            if (result.Code == ResultCode.SUCCESSFUL)
            {
                result.Message = "İmza(lar) kriptografik olarak geçerli.İmzacı sertifika(lar) geçerli. SONUÇ : BAŞARILI.";
            }
            else if (result.Code == ResultCode.INTERNAL_ERROR)
            {
                result.Message = "İmzalı veri üzerindeki imza(lar) ve|veya imzacı sertifika(lar) için doğrulama işlemi tamamlanamadı. SONUÇ : TAMAMLANAMADI.";
            }
            else
            {
                result.Message = "İmzalı veri üzerindeki imza(lar) ve|veya imzacı sertifika(lar) geçersiz. SONUÇ : BAŞARISIZ.";
            }
            return result;
        }

        public Result Validate(byte[] data, IVerificationProvider verifier)
        {
            // The Document is built outside the other overload's try block, so exceptions from its
            // constructor reach the caller.
            Document document = new Document(data);
            return Validate(document, verifier);
        }
    }
}
