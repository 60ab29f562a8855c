using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_INFO yapısı (72 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CkInfo {
        /// <summary>
        /// Field order and Pack=1 must match the native layout: 2+32+4+32+2 = 72 bytes.
        /// </summary>
        public CkVersion cryptokiVersion;
        /// <summary>
        /// Cryptoki text fields are blank-padded and carry no terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] manufacturerID;
        public uint flags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] libraryDescription;
        public CkVersion libraryVersion;
    }
}
