using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_SLOT_INFO yapısı (104 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SlotInfo {
        /// <summary>
        /// Pack=1 with this order gives 64+32+4+2+2 = 104 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] slotDescription;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] manufacturerID;
        public uint flags;
        public CkVersion hardwareVersion;
        public CkVersion firmwareVersion;
    }
}
