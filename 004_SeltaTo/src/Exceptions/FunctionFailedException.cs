using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Kapı işlevi başarısız oldu.
    /// </summary>
    public class FunctionFailedException : CardusException {
        public FunctionFailedException() : base(CKR.FUNCTION_FAILED) { }
    }
}
