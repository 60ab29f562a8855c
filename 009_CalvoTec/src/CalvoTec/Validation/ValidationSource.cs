/*
 * Base class for a revocation data source. Build takes one finder and an ordered array of checkers
 * from a ValidationFactory. GetData then runs the finder and passes the bytes it found to each
 * checker in turn, and returns the data only when every step is Ok. Build must run before GetData,
 * because both fields start out null.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;

namespace CalvoTec.Validation
{
    abstract class ValidationSource : ValidatorBase
    {
        protected abstract ValidationType type {
            get;
        }

        protected IChecker[] checkers;

        protected IFinder finder;

        protected ValidationSource(SignatureInfo signatureInfo) : base(signatureInfo)
        {
            
        }

        internal virtual void Build(ValidationFactory factory)
        {
            // Config is passed into CreateFinder, so it has to be set before Build, as
            // ValidationSourceFactory does.
            finder = factory.CreateFinder(Config);
            checkers = factory.CreateCheckers();
        }

        internal SearchResult GetData()
        {
            // A null argument reaches the finder and every checker.
            return GetData(null);
        }

        internal virtual SearchResult GetData(byte[] arg)
        {
            SearchResult sr = new SearchResult();            

            sr.Result = new Result(this, ResultCode.Ok);
            // Setting FindArg also sets it on each successor in the finder chain, so a fallback
            // finder searches with the same argument.
            finder.FindArg = arg;            
            WelvirexConfig.CopyConfig(this, finder);
            SearchResult srs = finder.Find();
            sr.Result.AddInnerResult(srs.Result);

            // Any non-Ok finder result (data not found) is reported as INTERNAL_ERROR: the check
            // could not be completed with this source.
            if (srs.Result.Code != ResultCode.Ok)
            {
                sr.Result.Code = ResultCode.INTERNAL_ERROR;
                sr.Result.Message = "Doğrulama kaynağı geçersiz!";
                return sr;
            }

            Result res = null;
            WelvirexConfig.CopyConfig(this, checkers);
            // Checkers run in order; the first non-Ok one ends the run with INTERNAL_ERROR and no
            // data.
            foreach (IChecker ch in checkers)
            {
                // Each checker gets the same arg as its CheckArg and the finder's data as its
                // input.
                ch.CheckArg = arg;
                res = ch.Check(srs.Data);
                sr.Result.AddInnerResult(res);
                if (res.Code != ResultCode.Ok)
                {
                    sr.Result.Code = ResultCode.INTERNAL_ERROR;
                    sr.Result.Message = "Doğrulama kaynağı geçersiz!";
                    return sr;
                }
            }

            sr.Data = srs.Data;
            sr.Result.Message = "Doğrulama kaynağı geçerli.";
            return sr;
        }
    }
}
