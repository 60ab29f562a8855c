/*
 * Verifies a time-stamp response. The Data, Nonce and CheckNonce setters are assigned before
 * Verify runs. Verify decodes the response and reads the token's content info. It optionally
 * compares the nonce, then hands the signature check to the token's document verification. Any
 * exception becomes a failed Result instead of propagating.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.X509.TimeStamp;
using ZalneRio.BasicInterfaces;
namespace ZalneRio
{
    internal class TsVerifier : IVerifier
    {
        private CertificateInfo certInfo;
        private bool checkNonce;
        private byte[] data;
        private int nonce;
        public bool CheckNonce
        {
            set
            {
                this.checkNonce = value;
            }
        }
        public byte[] Data
        {
            set
            {
                this.data = value;
            }
        }
        public int Nonce
        {
            set
            {
                this.nonce = value;
            }
        }
        public Result Verify(IVerificationProvider provider)
        {
            try
            {
                // Cleared first so that a failed run keeps no signer certificate from an earlier
                // call.
                this.certInfo = null;
                TimeStampResp timeStampResp = new TimeStampResp();
                timeStampResp.Decode(this.data);
                Document document = new Document(timeStampResp.TimeStampToken.Encode());
                TSTInfo tSTInfo = new TSTInfo();
                tSTInfo.Decode(document.PlainData);
                // The nonce is compared before the signature check, so a mismatch fails even when
                // the token is unsigned.
                if (this.checkNonce && tSTInfo.Nonce.Value != this.nonce)
                {
                    return ResultReturner.ReturnFailed(new Result(this, ResultCode.NONE), "Nonce uyumsuz");
                }
                if (!document.IsSigned)
                {
                    return ResultReturner.ReturnFailed(new Result(this, ResultCode.NONE), "TimeStamp yapısı bozuk");
                }
                // Only the first signer's certificate is kept.
                this.certInfo = document.SignatureInfos[0].Certificate;
                return document.Verify(provider);
            }
            catch (System.Exception e)
            {
                return ResultReturner.ReturnFailed(new Result(this, ResultCode.NONE), "Zaman Damgasi dogrulama gerceklestirilemedi. Hata:" + e.Message);
            }
        }
    }
}
