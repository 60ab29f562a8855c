/*
 * Gets an RFC 3161 time-stamp response for a precomputed hash. A ZDHazirlayici builds the DER
 * request and the Identity header value from the user number and password in the ZDAyar. The
 * request is POSTed with 5-second timeouts and no 100-continue handshake, and the whole body is
 * read into memory and decoded with BelmeTo's TimeStampResp. Send and receive failures are
 * rethrown as plain Exceptions carrying the inner message after a phase prefix. Checking the
 * status is left to the caller.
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


namespace CalvoTec.TimeStamping.KamusmV2
{
    public class HttpTimestamper : IConfigurable
    {

        private string METHOD = "POST";
        private string TS_QUERY_MIME_TYPE = "application/timestamp-query";
        private WelvirexConfig config;
        private ZDAyar mAyar;

        /// <summary>
        /// Falls back to WelvirexConfig.DefaultConfig while no config has been assigned.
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
        /// hash is the digest value and digestAlgorithm the dotted OID of its algorithm; both are
        /// passed into the request unchanged.
        /// </summary>
        public BelmeTo.X509.TimeStamp.TimeStampResp generateTimestamp(byte[] hash, string digestAlgorithm)
        {
            HttpWebRequest m_objWebRqst;
            
            try
            { 
                ZDHazirlayici z = new ZDHazirlayici(hash, mAyar.mKullaniciNo, mAyar.mParola.ToString(), digestAlgorithm);
                byte[] request = z.hazirla();
                String identity = z.getKimlikBilgisi();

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

                m_objWebRqst.Headers["Identity"] = identity;
                // Timeout bounds GetRequestStream and GetResponse, and ReadWriteTimeout bounds
                // each read or write on the streams, both at 5000 ms. A slow server surfaces as a
                // WebException, caught by the handler of whichever phase it hits.
                m_objWebRqst.ReadWriteTimeout = 5000;
                m_objWebRqst.Timeout = 5000;
                // Skips the Expect: 100-continue wait so the body goes out with the headers. The
                // ServicePoint is shared by requests to the same host, so the setting carries over
                // to them.
                m_objWebRqst.ServicePoint.Expect100Continue = false;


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
                Stream stream = new BufferedStream(((HttpWebResponse)m_objWebRqst.GetResponse()).GetResponseStream());

                // Copying into a MemoryStream gives Decode one complete byte array. The loop stops
                // on the first Read that returns 0.
                System.IO.MemoryStream ms = new MemoryStream();
                byte[] buffer = new byte[1024];

                int bytesRead;
                while((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, bytesRead);
                }

                BelmeTo.X509.TimeStamp.TimeStampResp ret = new BelmeTo.X509.TimeStamp.TimeStampResp();
                ret.Decode(ms.ToArray());
                ms.Close();
                stream.Close();
                return ret;
            }
            catch (Exception e)
            {
                throw new Exception("Cevap alma sirasinda hata olustu: " + e.Message);
            }

        }
    }
}
