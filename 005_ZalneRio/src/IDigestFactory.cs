using ZalneRio.Providers.Digest;

namespace ZalneRio
{
    /// <summary>
    /// IDigest üretmek için
    /// </summary>
    public interface IDigestFactory
    {
        /// <summary>
        /// Verilen bilgilere göre IDigest üretir.
        /// </summary>
        /// <param name="digestParams"></param>
        /// <returns></returns>
        IDigest GetInstance(DigestParameters digestParams);
    }
}
