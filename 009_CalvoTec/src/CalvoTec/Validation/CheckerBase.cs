using System;
using ZalneRio;
using ZalneRio.Config;
using CalvoTec.Validation.Ocsp;
using CalvoTec.Validation.Crl;

namespace CalvoTec.Validation
{
    /// <summary>
    /// Base for all the cheker classes.
    /// </summary>
    abstract class CheckerBase : ValidatorBase, IChecker
    {
        /// <summary>
        /// Data to be checked.
        /// </summary>
        protected byte[] checkArg;

        #region IChecker Members

        /// <summary>
        /// Performs the check.
        /// </summary>
        /// <param name="data">Data used during check.</param>
        /// <returns>Check result.</returns>
        public abstract Result Check(byte[] data);

        /// <summary>
        /// Holds the signature context for all checkers.
        /// </summary>
        protected CheckerBase(SignatureInfo signatureInfo)
            : base(signatureInfo)
        {
        }

        /// <summary>
        /// Arguments for checker, might be null.
        /// </summary>
        public virtual byte[] CheckArg
        {
            get
            {
                return checkArg;
            }
            set
            {
                    checkArg = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Status and revocation details of one certificate.
    /// </summary>
    public class CertificateStatusInfo
    {
        public BelmeTo.X509.CertStatusType Status { get; set; }
        public DateTime RevocationTime { get; set; }
        public string Reason { get; set; }
    }
}
