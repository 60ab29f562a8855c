using System;
using BelmeTo.X509;
using ZalneRio.Parsing;

namespace ZalneRio.Parsing
{
    /// <summary>
    /// <para>Burada Ocsp Response yanıtının binary hali alınarak,
    /// BasicOCSPResponse sınıfı build edilip, 
    /// Certificate Status ve Nextupdate elemanları 
    /// alınmaktadır.</para> 
    /// </summary>
    public class OcspResponseParser
    {
        /// <summary>
        /// Filled once in the constructor and never replaced, so every property reads the same
        /// decoded response.
        /// </summary>
        private BasicOCSPResponse basicOcspResponse;

        /// <summary>
        /// Parse edilecek OCSP Response değeri binary halinde giriyor.
        /// parse işlemleri constructor içerisinde yapılıyor.
        /// </summary>
        /// <param name="responseData"></param>
        public OcspResponseParser(byte[] responseData)
        {
            // Any decode failure, including a null or truncated input, is replaced by one generic
            // exception, so the inner error and its stack are lost to callers.
            try
            {
                basicOcspResponse = new BasicOCSPResponse();
                basicOcspResponse.Decode(responseData);
            }
            catch (Exception)
            {
                throw new Exception("Ocsp Response formatı hatalı");
            }
        }

        /// <summary>
        /// CertifacateStatus elemanı doğrudan alınabilir.
        /// </summary>
        public CertStatus CertStatus
        {
            // Only the first single response is read; a response listing several certificates
            // exposes just the status of Responses[0], and an empty list throws here.
            get { return this.basicOcspResponse.TbsResponseData.Responses[0].CertStatus; }
        }
        public DateTime ThisUpdate
        {
            get
            {
                DateTime thisUpdate = this.basicOcspResponse.TbsResponseData.Responses[0].ThisUpdate.Value;
                return thisUpdate;
            }
        }
        /// <summary>
        /// NextUpdate opsiyonel bir alandır. 
        /// Eğer NextUpdate yoksa null değer döndürür. 
        /// NextUpdate değeri varsa, Nullable x değerine 
        /// bu değerin X.Value elemanıyla dönmektedir.
        /// </summary>
        public DateTime? NextUpdate
        {
            get
            {
                try
                {
                    // An absent NextUpdate makes this chain throw, and the catch turns that (or
                    // any other failure on this path) into null.
                    DateTime? nextUpdate = this.basicOcspResponse.TbsResponseData.Responses[0].NextUpdate.Value;
                    return nextUpdate;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
