using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Logging;
using ZalneRio.Config;
using ZalneRio.Http;

namespace CalvoTec.Validation.Crl
{
    /// <summary>
    /// <para>Imzalarýn iptal kontrollerini yapan nesneleri temsil eden soyutlanmýþ iþ sýnýfý.</para>
    /// </summary>
    abstract class CrlValidatorBase
        : ValidatorBase
    {
        #region Constructor
        /// <summary>
        /// Adds nothing beyond the base class; it only gives CRL validators a common type.
        /// </summary>
        protected CrlValidatorBase(SignatureInfo signatureInfo) :
            base(signatureInfo) { }
        #endregion
    }
}
