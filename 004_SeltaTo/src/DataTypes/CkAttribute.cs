using System;
using System.Runtime.InteropServices;
using SeltaTo.Flags;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_ATTRIBUTE yapısı (CK_ULONG 4 byte, Pack=1).
    /// Değer yönetilmeyen bellekte tutulur; okuma için yalnız tip verilerek oluşturulur.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CkAttribute {
        public CKA type;
        public IntPtr pValue;
        public uint ulValueLen;

        /// <summary>
        /// Okuma için boş öznitelik (değer uzunluğu kapı işlevinden gelir).
        /// </summary>
        public CkAttribute(CKA type) {
            this.type = type;
            this.pValue = IntPtr.Zero;
            this.ulValueLen = 0;
        }

        public CkAttribute(CKA type, CKO value) : this(type, (uint)value) { }

        public CkAttribute(CKA type, CKK value) : this(type, (uint)value) { }

        public CkAttribute(CKA type, CKC value) : this(type, (uint)value) { }

        /// <summary>
        /// CK_ULONG değer, 4 byte olarak yazılır.
        /// </summary>
        public CkAttribute(CKA type, uint value) {
            this.type = type;
            this.pValue = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(this.pValue, (int)value);
            this.ulValueLen = 4;
        }

        /// <summary>
        /// CK_BBOOL değer, 1 byte olarak yazılır.
        /// </summary>
        public CkAttribute(CKA type, bool value) {
            this.type = type;
            this.pValue = Marshal.AllocHGlobal(1);
            Marshal.WriteByte(this.pValue, (byte)(value ? 1 : 0));
            this.ulValueLen = 1;
        }

        public CkAttribute(CKA type, byte[] value) {
            this.type = type;
            if (value == null || value.Length == 0) {
                this.pValue = IntPtr.Zero;
                this.ulValueLen = 0;
                return;
            }
            this.pValue = Marshal.AllocHGlobal(value.Length);
            Marshal.Copy(value, 0, this.pValue, value.Length);
            this.ulValueLen = (uint)value.Length;
        }
    }
}
