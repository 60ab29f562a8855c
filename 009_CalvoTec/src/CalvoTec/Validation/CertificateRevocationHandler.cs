/*
 * Base of a chain of revocation checkers, where each handler runs its own check once and can hand
 * off to a NextChecker. Process holds the chain logic. The first call on a handler runs the
 * subclass's process and marks the handler used. Later calls pass to the next checker while it is
 * unused. An Incomplete result is retried on the next checker, whose result is attached as an
 * inner result.
 */
using ZalneRio;
using ZalneRio.Config;
using System.Diagnostics;

namespace CalvoTec.Validation
{
    abstract class CertificateRevocationHandler : ValidationMemberBase
    {
        protected bool checkGracePeriod;
        /// <summary>
        /// Set after the handler's own check has run and never reset, so each instance performs its
        /// own check at most once.
        /// </summary>
        bool isUsed;
        internal bool CanUseNextChecker
        {
            get
            {
                return this.NextChecker != null && !this.NextChecker.isUsed;
            }
        }

        public CertificateRevocationHandler NextChecker { get; private set; }
                
        protected CertificateRevocationHandler(bool checkGracePeriod)
            : base()
        {
            this.checkGracePeriod = checkGracePeriod;

            isUsed = false;
        }        

        public void SetNextChecker(CertificateRevocationHandler handler)
        {
            NextChecker = handler;
        }

        internal override void SetSignatureInfo(SignatureInfo signatureInfo)
        {
            base.SetSignatureInfo(signatureInfo);
            // The signature info is propagated down the chain at call time, so a next checker set
            // after this call does not receive it.
            if(this.NextChecker!=null)
                this.NextChecker.SetSignatureInfo(signatureInfo);
        }

        public override Result Process(CertificateInfo certInfo)
        {
            Result result = null;
            // The fallback checkers run with this checker's configuration, as with the signature
            // info above.
            if (this.NextChecker != null)
                WelvirexConfig.CopyConfig(this, this.NextChecker);
            if (!this.isUsed)
            {
                result = this.process(certInfo);
                this.isUsed = true;
            }
            else if (this.CanUseNextChecker)
            {
                result = NextChecker.Process(certInfo);
            }
            else
            {
                // Reached when this handler and its next checker have both already run.
                Result res = new Result("RevocationHandler", "Sertifika iptal kontrolü tamamlanamadı!", ResultCode.Incomplete);
                return res;
            }

            Result resultNext = null;
            if (result.Code == ResultCode.Incomplete && CanUseNextChecker)
            {
                result.Message = "Iptal verisi araniyor...";
                resultNext = NextChecker.Process(certInfo);
                result.AddInnerResult(resultNext);
            }

            // The fallback's code is taken with its inner result (so a revoked result stays
            // Error); a successful fallback is set explicitly.
            if(resultNext != null && resultNext.Code == ResultCode.Successfull)
                result.Code = ResultCode.Successfull;

            return result;
        }

        protected abstract Result process(CertificateInfo certInfo);
    }
}
