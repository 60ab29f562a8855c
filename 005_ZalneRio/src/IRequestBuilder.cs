namespace ZalneRio
{
    /// <summary>
    /// Doğrulama isteği yapacak provider'ların uyması gerekir.
    /// </summary>
    public interface IRequestBuilder
    {
        /// <summary>
        /// Returns the encoded request bytes for sending to a service.
        /// </summary>
        byte[] BuildRequest();
    }
}
