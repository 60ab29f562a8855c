/*
 * Handler that hashes data itself and gets the response through the KamusmV2 HttpTimestamper,
 * bypassing the sender's SendRequest. The sender only supplies URL, user name, password and
 * config. Process keeps the encoded response only when its status is Granted, and
 * GetAttributeValue decodes those bytes to return the token.
 */
using System;
using ZalneRio;
using BelmeTo.X509.TimeStamp;
using BelmeTo;
using Org.BouncyCastle.Tsp;

namespace CalvoTec.TimeStamping.KamusmV2
{
    public class KamuSMTsHandler : TsHandler
    {
        private byte[] tsRespBytes;
        private HttpTimestamper st;

        public KamuSMTsHandler(TimeStampRequestSender sender)
            : base(sender)
        {
            try
            {
                // Checked first so that a non-integer user name fails with a specific message
                // instead of a bare FormatException; the value is converted again below.
                Convert.ToInt32(sender.UserName);
            }
            catch (Exception)
            {
                throw new Exception("KamuSM ZD Kullanıcı Adı INTEGER formatında olmalı");
            }
            st = new HttpTimestamper(new ZDAyar(sender.Url, Convert.ToInt32(sender.UserName), sender.Password));
            st.Config = sender.Config;
        }

        public override Result Process()
        {
            Result r = new Result(this, ResultCode.OK);

            try
            {
                // Going through Digestor rather than the field lets the base class switch to
                // SHA-512 when the default config asks for it. The OID sent then comes from the
                // same digestor.
                byte[] imprint = Digestor.Digest(data);
                BelmeTo.X509.TimeStamp.TimeStampResp resp = st.generateTimestamp(imprint, Digestor.Algorithm.Algorithm.Value);
                // Only Granted passes; GrantedWithMods counts as failure here, unlike in the base
                // TsHandler. The first status text becomes the failure message.
                if (resp.Status.Status.Value != BelmeTo.X509.PKIStatus.Flags.Granted)
                {
                    return new Result(this, resp.Status.StatusString[0].Value, ResultCode.FAILED);
                }
                tsRespBytes = resp.Encode();

            }
            catch (Exception e)
            {
                r.Code = ResultCode.FAILED;
                r.Message = "Zaman damgası sunucusuna bağlanırken hata oluştu: " + e.Message;

            }

            return r;
        }

        public override byte[] GetAttributeValue()
        {
            BelmeTo.X509.TimeStamp.TimeStampResp resp = new BelmeTo.X509.TimeStamp.TimeStampResp();
            resp.Decode(tsRespBytes);
            return resp.TimeStampToken.Encode();
        }

    }
}
