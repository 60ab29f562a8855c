/*
 * Maps each character to two value bytes, high byte first, and back again through the getString
 * and getBytes overrides, under universal primitive tag 30.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// <para>Represent a BMP string.</para>
    /// <para>The AsnBmpString and AsnUniversalString are both unlimited character string.</para>
    /// </summary>
    public class AsnBmpString : AsnString
    {
        public AsnBmpString()
        {
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 30);
            val = null;
            hasDefault = false;
        }
        protected override string getString(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("str");
            // Integer division drops a trailing odd byte, so bytes 00 41 00 give one char 'A'.
            char[] ret = new char[data.Length / 2];
            for (int i = 0; i != ret.Length; i++)
                ret[i] = (char)((data[2 * i] << 8) | (data[2 * i + 1] & 0xff));
            return new string(ret);
        }
        protected override byte[] getBytes(string s) {
            char[] c = s.ToCharArray();
            byte[] b = new byte[c.Length*2];
            for (int i = 0; i != c.Length; i++)
            {
                // Char 0x263A becomes bytes 26 then 3A, the same order getString reads.
                b[2 * i] = (byte)(c[i] >> 8);
                b[2 * i + 1] = (byte)(c[i]);
            }
            return b;
        }
    }
}
