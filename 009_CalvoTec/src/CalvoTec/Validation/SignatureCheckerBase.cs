using ZalneRio;

namespace CalvoTec.Validation {
    /// <summary>
    /// Base for all 'signature checker' classes.
    /// </summary>
    abstract class SignatureCheckerBase : CheckerBase {

        /// <summary>
        /// Common base so signature checkers share the checker contract.
        /// </summary>
        protected SignatureCheckerBase(SignatureInfo signatureInfo) 
            : base(signatureInfo) {
        }
    }
}
