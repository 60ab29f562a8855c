using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_TOKEN_INFO yapısı (160 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TokenInfo {
        /// <summary>
        /// Pack=1 with this order gives 4×32-byte or 16-byte text fields totalling 96 bytes, plus
        /// 11 uints (44), two versions (4) and utcTime (16), for 160 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] label;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] manufacturerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] model;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] serialNumber;
        public uint flags;
        public uint ulMaxSessionCount;
        public uint ulSessionCount;
        public uint ulMaxRwSessionCount;
        public uint ulRwSessionCount;
        public uint ulMaxPinLen;
        public uint ulMinPinLen;
        public uint ulTotalPublicMemory;
        public uint ulFreePublicMemory;
        public uint ulTotalPrivateMemory;
        public uint ulFreePrivateMemory;
        public CkVersion hardwareVersion;
        public CkVersion firmwareVersion;
        /// <summary>
        /// utcTime is 16 ASCII characters with no terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] utcTime;
    }
}
