using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Kapı işlevi desteklenmiyor.
    /// </summary>
    public class FunctionNotSupportedException : CardusException {
        /// <summary>
        /// The code is always FUNCTION_NOT_SUPPORTED; no constructor takes a message or inner
        /// exception.
        /// </summary>
        public FunctionNotSupportedException() : base(CKR.FUNCTION_NOT_SUPPORTED) { }
    }
}
