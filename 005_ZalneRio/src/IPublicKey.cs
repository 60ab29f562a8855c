using BelmeTo;

namespace ZalneRio
{
    /// <summary>
    /// Certificate manager gerektiği kadar allow forwards sağlamak için hazırlandı.
    /// uygulanmayabilir.
    /// </summary>
    public interface IPublicKey
    {
        /// <summary>
        /// The key in its ASN.1 form.
        /// </summary>
        AsnType PublicKey { get; }
    }
}
