/*
 * Posts a prepared RFC 3161 time-stamp query to a configurable TSA URL over HTTP and keeps the raw
 * reply. The caller fills RequestBytes, calls SendRequest, then reads ResponseBytes. SendRequest
 * turns any exception into a false result instead of throwing. Unlike TimeStampRequestSender, it
 * sends no credentials and sets no proxy.
 */
using System;
using System.Collections.Generic;
using System.Net.Cache;
using System.Net;

namespace CalvoTec.TimeStamping
{
    /// <summary>
    /// Sends to Url, by default one fixed public test endpoint. RequestBytes must hold an encoded
    /// RFC 3161 request before SendRequest is called.
    /// </summary>
    public class EdelWebTsRequestSender : ZalneRio.IRequestSender
    {
        private string url = "http://www.edelweb.fr/cgi-bin/service-tsp";

        /// <summary>
        /// The TSA address; the public test endpoint unless set.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// requeste bytearray'i olarak eklenmeli
        /// </summary>
        public override bool SendRequest()
        {
            // Any exception, from creating the request through reading the body, lands in the
            // catch and yields false. When that happens before the body is fully read,
            // ResponseBytes keeps whatever value it had before the call.
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                  
                req.ContentType = "application/timestamp-query";
                req.ContentLength = RequestBytes.Length;
                req.KeepAlive = true;
                req.Method = "post";
                req.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                req.Expect = null;
                req.Accept = "text/html";
                req.UserAgent = "Baran";

                req.GetRequestStream().Write(RequestBytes, 0, RequestBytes.Length);

                WebResponse response = req.GetResponse();
                System.IO.Stream bodyStream = response.GetResponseStream();
                
                // The body is read in 1024-byte chunks, and only the first count bytes of each
                // chunk are copied. A 2500-byte reply could arrive, for example, as 1024 + 1024 +
                // 452 bytes. The loop ends when Read returns 0.
                byte[] buffur = new byte[1024];
                int count = 0;
                List<byte> rp = new List<byte>();
                while ((count = bodyStream.Read(buffur, 0, buffur.Length)) != 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        rp.Add(buffur[i]);
                    }
                    buffur = new byte[1024];
                }
                response.Close();
                bodyStream.Close();

                // ResponseBytes is assigned only after the whole body has been read and both
                // streams are closed.
                ResponseBytes = rp.ToArray();
               
            }
            catch (Exception e)
            {
                return false;
            }
            return true;

        }
    }
}
