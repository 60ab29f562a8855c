/*
 * Posts the already-built OCSP request bytes from RequestBytes to Url and stores the whole
 * response body in ResponseBytes. A proxy from configuration is used when one is returned, and
 * caching is disabled. Any network or I/O error reaches the caller, so a normal return is always
 * true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;

namespace ZalneRio
{
    public class OcspHttpRequestSender : IRequestSender
    {
        private string url;
        /// <summary>
        /// Ocsp Sorgusunun Yapılacağı Url
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }


        /// <summary>
        /// Sends the request to the Url and stores the response
        /// </summary>
        /// <returns>Bool</returns>
        public override bool SendRequest()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/ocsp-request";
                // ContentLength is taken from RequestBytes before anything is written, so
                // RequestBytes must be assigned before SendRequest is called.
                request.ContentLength = RequestBytes.Length;
                request.KeepAlive = true;
                request.Method = "post";
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                request.Expect = null;
                request.Accept = "text/html";
                request.UserAgent = "WELVIREX";

                IWebProxy proxy = Config.GetOcspProxy();
                if (proxy != null)
                    request.Proxy = proxy;

                Stream stOut = request.GetRequestStream();
                stOut.Write(RequestBytes, 0, RequestBytes.Length);

                WebResponse response = request.GetResponse();
                using (Stream responseStream = response.GetResponseStream())
                {
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    List<byte> result = new List<byte>();

                    // Reads in 1024-byte chunks until Read returns 0, copying only the bytesRead
                    // bytes of each chunk. For example, a 1500-byte body may arrive as reads of
                    // 1024 and then 476 bytes, giving a 1500-byte result.
                    while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        for (int i = 0; i < bytesRead; i++)
                        {
                            result.Add(buffer[i]);
                        }
                        buffer = new byte[1024];
                    }

                    response.Close();
                    responseStream.Close();


                    ResponseBytes = result.ToArray();
                }
            }
            catch (Exception)
            {
                // Rethrows the original exception with its stack trace intact.
                throw;
            }
            return true;
        }
    }
}
