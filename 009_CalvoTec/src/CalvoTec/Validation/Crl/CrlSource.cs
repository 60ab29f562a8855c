using System;
using System.Collections.Generic;
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Logging;
using CalvoTec.Validation.Crl.Find;
using CalvoTec.Validation.Crl.Check;


namespace CalvoTec.Validation.Crl
{
    class CrlSource
        : ValidationSource
    {
        #region ValidationSource Members

        protected override ValidationType type
        {
            get
            {
                return ValidationType.Crl;
            }
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Switches to external CRL lookup and drops reference checks, since an externally fetched
        /// CRL is not referenced in the signature.
        /// </summary>
        internal void SetAsExternal()
        {
            if (!(this.finder is ExternalCrlFinder))
            {
                ExternalCrlFinderFactory factory = new ExternalCrlFinderFactory();
                ZalneRio.Config.WelvirexConfig.CopyConfig(this, factory);
                this.finder = factory.CreateFinder(signatureInfo);
            }

            List<IChecker> checkers = new List<IChecker>(this.checkers);

            for (int i = 0;
                    i < checkers.Count;
                    ++i)
            {
                if (checkers[i] is CrlReferenceChecker)
                {
                    // The index steps back after removal so the element that shifts into this slot
                    // is not skipped.
                    checkers.RemoveAt(i--);
                }
            }

            // The array is replaced only when something was removed.
            if (this.checkers.Length != checkers.Count)
            {
                this.checkers = checkers.ToArray();
            }
        }
        #endregion


        #region Constructor
        internal CrlSource(SignatureInfo signatureInfo)
            : base(signatureInfo) { }
        #endregion


        #region Overrides
        /// <summary>
        /// Referans bilgilerine uygun crl verilerini toplayarak doðru olanlarý döndürür.
        /// </summary>
        /// <returns>İlgili crl veri dizisi</returns>
        internal override SearchResult GetData(byte[] arg)
        {
            // When nothing usable was found (INTERNAL_ERROR), the successor finder is tried once;
            // SuccessorUsed keeps the recursion from going on forever.
            SearchResult arcResult = base.GetData(arg);

            /* Ýlk seçilen finder sil dosyasýný bulamazsa,
             * successor finder ile bir defa daha aranýyor.
             */
            if (arcResult.Result.Code == ResultCode.INTERNAL_ERROR
                && finder is CrlFinderBase
                && !(finder as CrlFinderBase).SuccessorUsed)
            {
                finder
                    = (finder as CrlFinderBase).Successor;

                if (finder != null)
                {
                    // A recursive call, so a successor that also fails may hand over to its own
                    // successor.
                    SearchResult res2 = GetData(arg);
                    arcResult.Result.AddInnerResult(res2.Result);
                    arcResult.Data = res2.Data;
                    // The outer result takes the successor's code and data but keeps the first
                    // attempt as an inner result.
                    arcResult.Result.Code = res2.Result.Code;
                }
            }

            return arcResult;
        }
        #endregion
        #region Operations
        /// <summary>
        /// Only an external finder can resolve a referenced CRL, so an internal finder is first
        /// replaced by the external chain.
        /// </summary>
        internal virtual CertificateList FindReferencedCrl(CrlValidatedID crlRef, CertificateInfo cert)
        {
            SetAsExternal();
            if (finder is ExternalCrlFinder)
            {
                ZalneRio.Config.WelvirexConfig.CopyConfig(this, finder);
                // FindArg is set on the shared finder as a side effect and stays set for later
                // searches.
                finder.FindArg = cert == null ? null : cert.RawData;
                CertificateListLite asn1List = ((ExternalCrlFinder)finder).FindReferencedCrl(crlRef);
                if (asn1List == null)
                {
                    return null;
                }

                CertificateList list = new CertificateList();
                // Converts the lite form to a full CertificateList by re-encoding and decoding it.
                list.Decode(asn1List.Encode());
                return list;
            }

            return null;
        }
        #endregion
    }
}
