/*
 * Gets an RFC 3161 time stamp for an already computed hash from the server whose address is in the
 * ZDAyar given at construction. generateTimestamp has ZDHazirlayici build the DER request and the
 * encrypted Identity value from the user number and password. It POSTs the request with that value
 * in an Identity header and parses the reply with BouncyCastle's TimeStampResponse. Sending and
 * receiving fail separately, each rethrowing a plain Exception that carries only the inner message
 * after a phase prefix. Config supplies the optional proxy.
 */
using System;
using System.Net;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using ZalneRio.Config;



namespace CalvoTec.TimeStamping.Kamusm
{
    public class HttpTimestamper : IConfigurable
    {

        private string METHOD = "POST";
        private string TS_QUERY_MIME_TYPE = "application/timestamp-query";
        private WelvirexConfig config;
        private ZDAyar mAyar;

        /// <summary>
        /// Falls back to WelvirexConfig.DefaultConfig while no config has been assigned, so the
        /// proxy lookup below works without a prior set.
        /// </summary>
        public WelvirexConfig Config
        {
            get
            {
                if (config == null)
                {
                    return WelvirexConfig.DefaultConfig;
                }
                else
                {
                    return config;
                }
            }
            set { config = value; }
        }



        public HttpTimestamper(ZDAyar ayar)
        {
            mAyar = ayar;
        }

        /// <summary>
        /// hash must be the digest value itself, and digestAlgorithm the dotted OID of the
        /// algorithm that produced it; both go into the request unchanged. The response is returned
        /// as parsed, whatever its status.
        /// </summary>
        public TimeStampResponse generateTimestamp(byte[] hash, string digestAlgorithm)
        {
            HttpWebRequest m_objWebRqst;

            try
            {
                // A new ZDHazirlayici is made per call, so every request gets a fresh random salt
                // and IV for its Identity value.
                ZDHazirlayici z = new ZDHazirlayici(hash, mAyar.mKullaniciNo, mAyar.mParola.ToString(), digestAlgorithm);
                byte[] request = z.hazirla();
                String identity = z.getKimlikBilgisi();

                // mHost is parsed as a complete URI, so it must include the scheme and, if needed,
                // the port and path.
                Uri ts_uri = new Uri(mAyar.mHost);
                m_objWebRqst = (HttpWebRequest)WebRequest.Create(ts_uri);

                IWebProxy timeStampProxy = Config.GetTimeStampProxy();
                if (timeStampProxy != null)
                {
                    m_objWebRqst.Proxy = timeStampProxy;
                }

                m_objWebRqst.Method = METHOD;
                m_objWebRqst.ContentType = TS_QUERY_MIME_TYPE;
                m_objWebRqst.ContentLength = request.Length;
                m_objWebRqst.UserAgent = "UEKAE TSS Client";

                // The header value is the lowercase hex text built by ZDHazirlayici, so it holds
                // only the characters 0-9 and a-f.
                m_objWebRqst.Headers["Identity"] = identity;

                Stream out_request = m_objWebRqst.GetRequestStream();

                out_request.Write(request, 0, request.Length);
                out_request.Close();
            }
            catch (Exception e)
            {
                throw new Exception("Istek gonderme asamasinda hata olustu: " + e.Message);
            }


            try
            {
                HttpWebResponse m_objWebResponse = (HttpWebResponse)m_objWebRqst.GetResponse();
                BufferedStream bs = new BufferedStream(m_objWebResponse.GetResponseStream());
                // TimeStampResponse parses straight from the buffered network stream. A body that
                // is not a valid response fails here and is reported as a receive-phase error.
                TimeStampResponse ret = new TimeStampResponse(bs);
                bs.Close();

                return ret;
            }
            catch (Exception e)
            {
                throw new Exception("Cevep alma sirasinda hata olustu: " + e.Message);
            }
        }
    }
}
