/*
 * Gets the time-stamp attribute from a custom web service instead of a TSA. The raw data, not a
 * digest, is POSTed as octet-stream to Config.CustomTimestampServerUrl. The Code and Message
 * elements of the XML reply decide the outcome, and on Code 0 the Base64 Message becomes
 * sender.ResponseBytes, which GetAttributeValue returns unchanged. Network, XML and format errors
 * all become a failed Result rather than an exception.
 */
using System;
using System.Text;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.X509.TimeStamp;
using System.Net;
using System.Xml;
using ZalneRio.Config;

namespace CalvoTec.TimeStamping
{
    public class WelvirexTsHandler : TsHandler
    {
        public WelvirexTsHandler(IRequestSender sender)
            : base(sender)
        {
        }


        public override Result Process()
        {
            try
            {
                WebRequest req = WebRequest.Create(sender.Config.CustomTimestampServerUrl);//post'la :)
                req.Method = "POST";
                // data must be set beforehand, and ContentLength must match the bytes written
                // below.
                req.ContentLength = data.Length;
                req.ContentType = "application/octet-stream";
                req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                req.GetRequestStream().Write(data, 0, data.Length);

                string x = new System.IO.StreamReader(req.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();

                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(x);

                // The first Code and Message elements anywhere in the document are used. A missing
                // element throws NullReferenceException, which the catch turns into a failed
                // result.
                string resultCode = doc.SelectSingleNode("//Code").InnerText;
                string msg = doc.SelectSingleNode("//Message").InnerText;

                // A nonzero code means failure, with Message as the reason; a non-numeric code
                // throws and is caught below.
                if (Convert.ToInt32(resultCode) != 0)
                {
                    return ResultReturner.ReturnFailed(new Result(this), "Zamandamgasi alınamadı: " + msg);
                }

                // On success, Message holds the Base64 text of the attribute value itself.
                sender.ResponseBytes = Convert.FromBase64String(msg);

                return new Result(this, "Zamandamgası bilgisi Welvirex servisinden başarıyla alındı!", ResultCode.OK);
            }
            catch (Exception ex)
            {
                return ResultReturner.ReturnFailed(new Result(this), "Zamandamgasi Welvirex servisinden alınamadı: " + ex.Message);
            }
        }

        public override byte[] GetAttributeValue()
        {
            // Returned exactly as the service sent it, without the TimeStampResp decoding the base
            // class does.
            return sender.ResponseBytes;


        }


    }
}
