using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_SESSION_INFO yapısı (16 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SessionInfo {
        public uint slotID;
        public uint state;
        public uint flags;
        public uint ulDeviceError;
    }
}
