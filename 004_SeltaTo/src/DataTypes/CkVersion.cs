using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_VERSION yapısı.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CkVersion {
        /// <summary>
        /// Two single bytes make this struct 2 bytes, which the sizes of the other structs rely on.
        /// </summary>
        public byte major;
        public byte minor;
    }
}
