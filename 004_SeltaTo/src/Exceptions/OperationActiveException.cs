using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Oturumda başka bir işlem sürüyor.
    /// </summary>
    public class OperationActiveException : CardusException {
        public OperationActiveException() : base(CKR.OPERATION_ACTIVE) { }
    }
}
