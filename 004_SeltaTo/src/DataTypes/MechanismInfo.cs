using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_MECHANISM_INFO yapısı (12 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MechanismInfo {
        public uint ulMinKeySize;
        public uint ulMaxKeySize;
        public uint flags;
    }
}
