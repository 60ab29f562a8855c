using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// PIN kilitli.
    /// </summary>
    public class PinLockedException : CardusException {
        /// <summary>
        /// The code is always PIN_LOCKED; no constructor takes a message or inner exception.
        /// </summary>
        public PinLockedException() : base(CKR.PIN_LOCKED) { }
    }
}
