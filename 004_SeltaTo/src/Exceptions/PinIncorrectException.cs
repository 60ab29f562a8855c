using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Yanlış PIN.
    /// </summary>
    public class PinIncorrectException : CardusException {
        /// <summary>
        /// The code is always PIN_INCORRECT; no constructor takes a message or inner exception.
        /// </summary>
        public PinIncorrectException() : base(CKR.PIN_INCORRECT) { }
    }
}
