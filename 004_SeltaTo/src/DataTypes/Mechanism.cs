using System;
using System.Runtime.InteropServices;
using SeltaTo.Flags;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Cryptoki CK_MECHANISM yapısı (CK_ULONG 4 byte, Pack=1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Mechanism {
        public CKM mechanism;
        public IntPtr pParameter;
        public uint ulParameterLen;

        public Mechanism(CKM mechanism) {
            this.mechanism = mechanism;
            this.pParameter = IntPtr.Zero;
            this.ulParameterLen = 0;
        }

        /// <summary>
        /// Parametreli mekanizma (ör. CBC için IV); parametre yönetilmeyen belleğe kopyalanır.
        /// </summary>
        public Mechanism(CKM mechanism, byte[] parameter) {
            this.mechanism = mechanism;
            this.pParameter = Marshal.AllocHGlobal(parameter.Length);
            Marshal.Copy(parameter, 0, this.pParameter, parameter.Length);
            this.ulParameterLen = (uint)parameter.Length;
        }
    }
}
