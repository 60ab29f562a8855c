namespace SeltaTo.Exceptions {
    /// <summary>
    /// Modül (yönetilmeyen dll) yüklenemedi.
    /// </summary>
    public class ModuleNotLoadedException : CardusException {
        public ModuleNotLoadedException(string message) : base(message) { }
    }
}
