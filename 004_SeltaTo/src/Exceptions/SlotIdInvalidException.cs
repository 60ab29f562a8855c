using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Geçersiz slot.
    /// </summary>
    public class SlotIdInvalidException : CardusException {
        /// <summary>
        /// The code is always SLOT_ID_INVALID; no constructor takes a message or inner exception.
        /// </summary>
        public SlotIdInvalidException() : base(CKR.SLOT_ID_INVALID) { }
    }
}
