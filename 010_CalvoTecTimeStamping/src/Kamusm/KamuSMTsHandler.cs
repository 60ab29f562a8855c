/*
 * Time-stamp handler that hashes data itself and asks HttpTimestamper for the response, rather
 * than going through the base class's request sender flow. The sender passed in only supplies URL,
 * user name, password and config. Process stores the encoded response, and GetAttributeValue later
 * decodes it to return the token.
 */
using System;
using ZalneRio;
using BelmeTo.X509.TimeStamp;
using BelmeTo;
using Org.BouncyCastle.Tsp;

namespace CalvoTec.TimeStamping.Kamusm
{
    public class KamuSMTsHandler : TsHandler
    {
        private byte[] tsRespBytes;
        private HttpTimestamper st;

        public KamuSMTsHandler(TimeStampRequestSender sender) : base(sender)
        {
            // UserName must parse as an integer, otherwise Convert.ToInt32 throws out of the
            // constructor; a null UserName converts to 0.
            st = new HttpTimestamper(new ZDAyar(sender.Url, Convert.ToInt32(sender.UserName), sender.Password));
            st.Config = sender.Config;
        }

        public override Result Process()
        {
            Result r = new Result(this, ResultCode.OK);

            try
            {
                // Uses the digest field directly, so Digestor must have been set before Process is
                // called.
                byte[] imprint = digest.Digest(data);
                // The request names the digest that made the imprint.
                TimeStampResponse resp = st.generateTimestamp(imprint, digest.Algorithm.Algorithm.Value);
                // Stored encoded so that GetAttributeValue can decode it with the BelmeTo types
                // rather than BouncyCastle's.
                tsRespBytes = resp.GetEncoded();

            }
            catch (Exception e)
            {
                r.Code = ResultCode.FAILED;
                r.Message = "Zaman damgası sunucusuna bağlanırken hata oluştu: " + e.Message;

            }

            return r;
        }

        /// <summary>
        /// Must follow a successful Process, because it decodes the bytes that Process stored.
        /// </summary>
        public override byte[] GetAttributeValue()
        {
            BelmeTo.X509.TimeStamp.TimeStampResp resp = new BelmeTo.X509.TimeStamp.TimeStampResp();
            resp.Decode(tsRespBytes);
            return resp.TimeStampToken.Encode();
        }

    }
}
