using System;

namespace Welvirex.Math
{
    /// <summary>
    /// Byte dizisi ve işaretsiz büyük tamsayı (big-endian) karşılaştırmaları.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// İki dizi aynı uzunlukta ve byte byte aynı mı (ikisi de null ise eşit).
        /// </summary>
        public static bool isEqual(byte[] a, byte[] b)
        {
            return Org.BouncyCastle.Utilities.Arrays.AreEqual(a, b);
        }

        /// <summary>
        /// İki dizi aynı işaretsiz tamsayıyı mı tutuyor; baştaki sıfır byte'lar yok sayılır
        /// (sertifikadaki modülün başında 00 olabilir, token'dan dönende olmaz).
        /// </summary>
        public static bool IsSameInteger(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            int i = firstNonZero(a);
            int j = firstNonZero(b);
            if (a.Length - i != b.Length - j)
                return false;
            for (; i < a.Length; i++, j++)
            {
                if (a[i] != b[j])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// İşaretsiz tamsayının bit uzunluğu (ör. 2048 bitlik bir RSA modülü için 2048).
        /// </summary>
        public static int GetLengthOfInteger(byte[] integer)
        {
            int i = firstNonZero(integer);
            if (i == integer.Length)
                return 0;
            int bits = (integer.Length - i - 1) * 8;
            for (int top = integer[i]; top != 0; top >>= 1)
                bits++;
            return bits;
        }

        private static int firstNonZero(byte[] value)
        {
            int i = 0;
            while (i < value.Length && value[i] == 0)
                i++;
            return i;
        }
    }
}
