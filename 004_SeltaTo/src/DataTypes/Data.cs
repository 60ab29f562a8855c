using System;
using System.Runtime.InteropServices;

namespace SeltaTo.DataTypes {
    /// <summary>
    /// Yönetilmeyen bellekten değer okuma yardımcıları.
    /// </summary>
    public static class Data {
        /// <summary>
        /// Verilen adresten count adet 4 byte'lık işaretsiz tamsayı okur.
        /// </summary>
        public static uint[] GetUInt(IntPtr ptr, int count) {
            int[] values = new int[count];
            Marshal.Copy(ptr, values, 0, count);
            uint[] result = new uint[count];
            for (int i = 0; i < count; i++) {
                result[i] = (uint)values[i];
            }
            return result;
        }
    }
}
