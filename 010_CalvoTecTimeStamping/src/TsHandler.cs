/*
 * Base time-stamp handler. Process builds a request from data with a TsRequestBuilder, sends it
 * through the IRequestSender and checks the decoded status. GetAttributeValue then decodes the
 * sender's ResponseBytes again to return the encoded token. Callers set Data and Digestor before
 * Process. Subclasses override both methods to use other transports. The Digestor getter may swap
 * the digest for SHA-512 when the instance is exactly the KamusmV2 handler.
 */
using System;
using ZalneRio;
using BelmeTo.X509.TimeStamp;
using ZalneRio.Config;

namespace CalvoTec.TimeStamping
{
    public class TsHandler : ZalneRio.ITsHandler
    {
        protected IRequestSender sender;
        protected byte[] data;
        protected IDigest digest;

        public TsHandler(IRequestSender sender)
        {
            this.sender = sender;
        }

        public byte[] Data
        {
            set { data = value; }
        }

        public IDigest Digestor
        {
            get
            {
                // This is an exact type comparison, so subclasses of the KamusmV2 handler do not
                // get the switch. When the default config asks for SHA2_512, the digest field
                // itself is replaced, so later reads of the field see the new digestor. Any
                // exception while reading the config is swallowed and the current digest is
                // returned.
                if (this.GetType() == typeof(CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler))
                {
                    try
                    {
                        if (WelvirexConfig.DefaultConfig.DefaultTimeStampDigestAlgorithm == DigestAlgorithmTypes.SHA2_512)
                        {
                            digest = new DotNetSha512Digestor();
                        }
                    }
                    catch { }
                }
                return digest;
            }
            set { digest = value; }
        }

        public virtual Result Process()
        {
            Result r = new Result(this, ResultCode.OK);

            try
            {
                TsRequestBuilder builder = new TsRequestBuilder();
                builder.Data = data;
                // The field is passed, not the Digestor property, so the SHA-512 switch does not
                // apply on this path.
                builder.Digestor = digest;
                sender.RequestBytes = builder.BuildRequest();
                // The bool returned by SendRequest is not read; the response status decides.
                sender.SendRequest();
                // Only a granted response carries a token for GetAttributeValue.
                TimeStampResp resp = new TimeStampResp();
                resp.Decode(sender.ResponseBytes);
                int status = resp.Status.Status.Value;
                // Both Granted and GrantedWithMods count as success. Any other status ends as
                // FAILED, with the numeric status in the message.
                if (status != BelmeTo.X509.PKIStatus.Flags.Granted && status != BelmeTo.X509.PKIStatus.Flags.GrantedWithMods)
                {
                    r.Code = ResultCode.FAILED;
                    r.Message = "Zaman damgası sunucusu isteği reddetti, durum: " + status;
                    return r;
                }
                r.Code = ResultCode.OK;
                r.Message = "Zaman damgası sunucusundan cevap alındı.";
            }
            catch (Exception e)
            {
                r.Code = ResultCode.FAILED;
                r.Message = "Zaman damgası sunucusuna bağlanırken hata oluştu: " + e.Message;
            }

            return r;
        }

        public virtual byte[] GetAttributeValue()
        {
            try
            {
                // Decodes the stored bytes anew on each call, so it needs a response that holds a
                // token, as after a successful Process.
                TimeStampResp resp = new TimeStampResp();
                resp.Decode(sender.ResponseBytes);
                return resp.TimeStampToken.Encode();
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
