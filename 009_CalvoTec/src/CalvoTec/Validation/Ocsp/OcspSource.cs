using ZalneRio;
using System.Data;
using CalvoTec.Validation.Ocsp.Find;

namespace CalvoTec.Validation.Ocsp
{
    internal class OcspSource : ValidationSource
    {
        internal OcspSource(SignatureInfo signatureInfo) : base(signatureInfo){}

        protected override ValidationType type
        {
            get
            {
                return ValidationType.Ocsp;
            }
        }

        internal override SearchResult GetData(byte[] arg)
        {
            // When nothing usable was found (INTERNAL_ERROR), retries once with the finder's
            // successor. The SuccessorUsed flag prevents a second switch. The successor's data and
            // code replace the first result, and the failure is kept as an inner result.
            SearchResult sr = base.GetData(arg);
            if (sr.Result.Code == ResultCode.INTERNAL_ERROR
                && finder is OcspFinderBase
                && !(finder as OcspFinderBase).SuccessorUsed)
            {
                finder = (finder as OcspFinderBase).Successor;
                if (finder != null)
                {
                    // Recursive call so that the successor goes through the same base lookup.
                    SearchResult tsr = GetData(arg);
                    sr.Result.AddInnerResult(tsr.Result);
                    sr.Data = tsr.Data;
                    sr.Result.Code = tsr.Result.Code;
                }
            }
            return sr;
        }
    }
}
