using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Geçersiz session.
    /// </summary>
    public class SessionHandleInvalidException : CardusException {
        /// <summary>
        /// The code is always SESSION_HANDLE_INVALID; no constructor takes a message or inner
        /// exception.
        /// </summary>
        public SessionHandleInvalidException() : base(CKR.SESSION_HANDLE_INVALID) { }
    }
}
