using BelmeTo.ESF;
using ZalneRio;

namespace CalvoTec.Validation
{
    /// <summary>
    /// Harici icermek bilgisi icinde hash deger hesaplayarak saklayan referans bilgisini kontrol etmek icin 
    /// turetilecek siniflar bu sinifi kullanir.
    /// </summary>
    abstract class ReferenceCheckerBase : CheckerBase
    {
        protected ReferenceCheckerBase(SignatureInfo signatureInfo) 
            : base(signatureInfo)
        {
        }

        /// <summary>
        /// Compares data against the stored hash through the library helper, which subclasses may
        /// override.
        /// </summary>
        protected virtual Result checkRefence(BelmeTo.ESF.OtherHash hash, byte[] data)
        {
            return ZalneRio.Utils.CheckReference(hash, data);
        }
      
    }
}
