/*
 * Posts RequestBytes, an encoded time-stamp query, to Url and stores the raw reply in
 * ResponseBytes. Credentials go either as an HTTP Basic Authorization header or, when
 * RequireAuthorization is false, as t_username and t_password headers. A proxy from Config is
 * applied when one is present. Exceptions from the network calls propagate to the caller, and a
 * call that completes returns true.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using ZalneRio;
using System.Net.Cache;

namespace CalvoTec.TimeStamping
{
    public class TimeStampRequestSender : ZalneRio.IRequestSender
    {
        protected string userName;
        protected string password;
        protected string url;
        protected bool requireAuthorization;

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public bool RequireAuthorization
        {
            get { return requireAuthorization; }
            set { requireAuthorization = value; }
        }

        public override bool SendRequest()
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "application/timestamp-query";
            request.ContentLength = RequestBytes.Length;

            if (requireAuthorization)
            {
                string authInfo = userName + ":" + password;
                // Basic credentials are user:password in ISO-8859-1, then Base64. User "a" with
                // password "b" gives "a:b" and the header "Basic YTpi".
                authInfo = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authInfo));
                request.Headers.Add("Authorization", "Basic " + authInfo);

            }
            else
            {
                // Without Basic auth, the user name and password travel as two separate custom
                // headers.
                request.Headers.Add("t_username", userName);
                request.Headers.Add("t_password", password);
            }

            request.KeepAlive = true;
            request.Method = "POST";
            request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            request.Expect = null;
            request.Accept = "text/html";
            request.UserAgent = "WELVIREX";


            // Left at the default proxy handling when Config returns null.
            IWebProxy timeStampProxy = Config.GetTimeStampProxy();
            if (timeStampProxy != null)
            {
                request.Proxy = timeStampProxy;
            }

            request.GetRequestStream().Write(RequestBytes, 0, RequestBytes.Length);

            WebResponse response = request.GetResponse();
            Stream bodyStream = response.GetResponseStream();

            // Reads in 1024-byte chunks, copying only the count bytes each Read reports, until
            // Read returns 0.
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

            ResponseBytes = rp.ToArray();
            // The HTTP status is not inspected here; error statuses surface as WebExceptions from
            // GetResponse.
            return true;
        }
    }
}
