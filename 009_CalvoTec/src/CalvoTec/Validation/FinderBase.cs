using System;
using System.Collections.Generic;
using System.Linq;
using BelmeTo.ESF;
using ZalneRio;
using ZalneRio.Config;
using ZalneRio.Ocsp;
using BelmeTo.X509;
using BelmeTo;

namespace CalvoTec.Validation
{
    /// <summary>
    /// Base class to find data from somewhere.
    /// </summary>
    public abstract class FinderBase<T> : ValidatorBase, IFinder
    {
        /// <summary>
        /// Successor of finder, might be null.
        /// </summary>
        protected FinderBase<T> successor;

        /// <summary>
        /// Message of finder.
        /// </summary>
        protected abstract string message
        {
            get;
        }

        /// <summary>
        /// Data used for find.
        /// </summary>
        protected byte[] findArg;

        private bool successorUsed;

        ///<summary>
        ///Returns the data found
        ///Prepares the inner Result object from the failure depth of the error code is ERROR
        ///</summary>
        public virtual SearchResult Find()
        {
            SearchResult sr = new SearchResult();
            sr.Result = new Result(this, ResultCode.Ok);

            // Tries this finder first and takes its code.
            SearchResult srs = find();
            sr.Result.AddInnerResult(srs.Result);
            sr.Result.Code = srs.Result.Code;

            // An Error (an exception, or the OCSP finders' not-found Failed, the same value) hands
            // over to the successor, whose code and data then replace this finder's; the CRL
            // finders' NonCriticalError does not (CrlSource retries the successor instead).
            if (sr.Result.Code == ResultCode.Error && successor != null)
            {
                //Successor use information
                successorUsed = true;

                srs = successor.Find();
                sr.Result.AddInnerResult(srs.Result);
                sr.Result.Code = srs.Result.Code;
                sr.Data = srs.Data;
            }

            //if found
            if (srs != null)
            {
                // Data found by whichever finder ran last makes the search succeed regardless of
                // code.
                if ((sr.Data = srs.Data) != null)
                {
                    sr.Result.Message = "İptal verisi bulundu.";
                    
                        return sr;
                    
                }
            }

            // Keeps an earlier message and sets the not-found text only when none exists.
            if (string.IsNullOrEmpty(sr.Result.Message))
            {
                sr.Result.Message = "İptal verisi bulunamadı!";
            }

            return sr;
        }

        internal void SetSuccessor(FinderBase<T> successor)
        {
            this.successor = successor;
        }

        internal FinderBase<T> Successor
        {
            get
            {
                return successor;
            }
        }

        internal bool SuccessorUsed
        {
            get
            {
                return successorUsed;
            }

        }

        /// <summary>
        /// Implements the searching process without successor.
        /// </summary>
        protected virtual SearchResult find()
        {
            SearchResult res = new SearchResult();
            try
            {
                res.Result = new Result(this, ResultCode.Ok);                
                res.Result.Message = message;
                SearchResult srs = search(getData());                
                res.Result.AddInnerResult(srs.Result);
                res.Data = srs.Data;
                res.Result.Code = srs.Result.Code;
            }
            catch (Exception e)
            {
                // Any exception becomes an Error result, so Find() will try the successor.
                res.Result = new Result(this, message + " İptal verisi bulunamadı: " + e.Message
                        , ResultCode.Error);
            }
            return res;
        }

        public virtual byte[] FindArg
        {
            get
            {
                return findArg;
            }
            set
            {
                // The argument is passed down the successor chain so every finder searches for the
                // same thing.
                if (successor != null)
                {
                    successor.FindArg = value;                    
                }
                findArg = value;
            }
        }

        public override WelvirexConfig Config
        {
            get
            {
                return base.Config;
            }
            set
            {
                // Configuration is also passed down the chain.
                base.Config = value;
                if (successor != null)
                {
                    successor.Config = value;
                }
            }
        }

        protected abstract List<T> getData();

        protected abstract SearchResult search(List<T> data);

        protected FinderBase(SignatureInfo signatureInfo)
            : base(signatureInfo) 
        {
            successorUsed = false;

        }
    }

    public class SearchResult
    {
        internal Result Result
        {
            get;
            set;
        }

        internal byte[] Data
        {
            get;
            set;
        }
    }
}
