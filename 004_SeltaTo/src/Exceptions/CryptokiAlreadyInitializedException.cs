using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Cryptoki zaten initialize edilmiş.
    /// </summary>
    public class CryptokiAlreadyInitializedException : CardusException {
        public CryptokiAlreadyInitializedException() : base(CKR.CRYPTOKI_ALREADY_INITIALIZED) { }
    }
}
