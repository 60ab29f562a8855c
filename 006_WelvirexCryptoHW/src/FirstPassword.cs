/*
 * Checks a password against an encrypted copy. Check decrypts the bytes with the built-in RSA
 * public key through the device, decodes the result as an ASN.1 UTF8String and compares it with
 * the given text. PublicKey builds the key from hex strings through HexDecode on every access.
 */
using BelmeTo;
using BelmeTo.Pkcs1;
using BelmeTo.X509;
using Welvirex.CryptoHW.Encryption;
using SeltaTo;
using SeltaTo.Flags;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvirex.CryptoHW
{
    public class FirstPassword
    {

        internal static RsaPublicKey PublicKey
        {

            get
            {
                string modulusx = "00 8F 16 32 11 81 01 54 7D 4D 40 F6 69 40 24 EF A4 EE 23 DD 0B FB B4 93 7F F6 BD 60 11 99 8F 1E BB 7E 5E 42 98 51 D8 96 61 44 AD C5 1D 21 D1 EB FF 11 A3 7F E1 2C D9 91 AF B7 A1 21 D5 E8 52 54 16 78 27 C8 6A BA 7A 65 11 3F AD EE AE 21 2B FD 9F F1 ED B4 81 28 6D 67 15 EA 17 DC 25 A9 30 77 85 21 FC D8 76 9D FC B6 59 16 5C BD 48 24 C6 EE B5 D9 8A 7D 3A F5 7A D5 96 01 5C 77 2E A1 94 B1 B3"; // 128

                string publicExpoX = "01 00 01"; // 3 varsayılan public Exponent

                return new RsaPublicKey() { Modulus = { OctetString = HexDecode(modulusx) }, PublicExponent = { OctetString = HexDecode(publicExpoX) } };

            }

        }

        static byte[] HexDecode(string hexValue)
        {
            // Spaces and line breaks are removed, then each pair of hex digits becomes one byte,
            // e.g. "01 00 01" gives {0x01, 0x00, 0x01}. An odd digit count makes Substring throw
            // on the last pair.
            string txt = hexValue.Trim().Replace(" ", "").Replace("\r", "").Replace("\n", "");

            var rt = new List<byte>();

            for (int i = 0; i < txt.Length; i += 2)
            {
                string s = txt.Substring(i, 2);
                rt.Add(Convert.ToByte(s, 16));

            }

            return rt.ToArray();
        }

        public bool Check(string pass, byte[] encryptedPass, Device dev)
        {
            AsnUtf8String val = new AsnUtf8String();

            var rsaDecryptor = new RsaDecryption(dev);

            var data = rsaDecryptor.Decrypt(encryptedPass, PublicKey);

            val.Decode(data);

            // Ordinal string equality, so case and whitespace must match exactly.
            return val.Value == pass;
        }
    }
}
