using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BelmeTo.X509;
using Org.BouncyCastle.Utilities;
using SeltaTo.DataTypes;
using SeltaTo.Flags;

namespace SeltaTo {
    /// <summary>
    /// Capi üzerinde nesne arama ve öznitelik okuma yardımcıları (extension metodlar).
    /// Anahtarlar handle ile saklanmaz; her işlemde açık anahtar değerlerinden yeniden bulunur.
    /// </summary>
    public static class CapiHelper {
        /// <summary>
        /// Nesnenin CKA_VALUE özniteliği.
        /// </summary>
        public static byte[] GetValue(this Capi capi, uint hSession, uint hObject) {
            return GetBinary(capi, hSession, hObject, CKA.VALUE);
        }

        /// <summary>
        /// Bir özniteliği iki aşamada okur: önce uzunluk, sonra değer.
        /// Okunamayan (yok, gizli) öznitelikte null döner.
        /// </summary>
        public static byte[] GetBinary(this Capi capi, uint hSession, uint hObject, CKA type) {
            CkAttribute[] template = new CkAttribute[] { new CkAttribute(type) };
            try {
                capi.GetAttributeValue(hSession, hObject, template);
            } catch (Exceptions.CardusException) {
                return null;
            }
            uint length = template[0].ulValueLen;
            if (length == 0xFFFFFFFF) {
                return null;
            }
            if (length == 0) {
                return new byte[0];
            }
            template[0].pValue = Marshal.AllocHGlobal((int)length);
            try {
                capi.GetAttributeValue(hSession, hObject, template);
                byte[] value = new byte[template[0].ulValueLen];
                Marshal.Copy(template[0].pValue, value, 0, value.Length);
                return value;
            } finally {
                Marshal.FreeHGlobal(template[0].pValue);
            }
        }

        /// <summary>
        /// CKA_LABEL, sondaki boşluklar atılmış olarak (anahtar üreticileri etiketi 20 karaktere tamamlar).
        /// </summary>
        public static string GetLabel(this Capi capi, uint hSession, uint hObject) {
            byte[] label = GetBinary(capi, hSession, hObject, CKA.LABEL);
            if (label == null) {
                return null;
            }
            return Encoding.UTF8.GetString(label).TrimEnd(' ', '\0');
        }

        public static uint[] GetObjects(this Capi capi, uint hSession) {
            return findObjects(capi, hSession, new CkAttribute[0]);
        }

        public static uint[] GetObjects(this Capi capi, uint hSession, CKO objectClass) {
            return findObjects(capi, hSession, new CkAttribute[] { new CkAttribute(CKA.CLASS, objectClass) });
        }

        public static uint[] GetObjects(this Capi capi, uint hSession, CKO objectClass, CKK keyType) {
            return findObjects(capi, hSession, new CkAttribute[] {
                new CkAttribute(CKA.CLASS, objectClass),
                new CkAttribute(CKA.KEY_TYPE, keyType) });
        }

        /// <summary>
        /// Etiketi verilen etikete eşit olan nesneler; etiketler sondaki boşluklar atılarak karşılaştırılır.
        /// </summary>
        public static uint[] GetObjectsByLabel(this Capi capi, uint hSession, CKO objectClass, string label) {
            List<uint> found = new List<uint>();
            string wanted = label.TrimEnd(' ');
            foreach (uint hObject in GetObjects(capi, hSession, objectClass)) {
                if (wanted == GetLabel(capi, hSession, hObject)) {
                    found.Add(hObject);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Modülü ve açık üssü verilen RSA özel anahtarı; yoksa CK_INVALID_HANDLE.
        /// </summary>
        public static uint GetRsaPrivateKey(this Capi capi, uint hSession, byte[] modulus, byte[] exponent) {
            return findRsaKey(capi, hSession, CKO.PRIVATE_KEY, modulus, exponent);
        }

        /// <summary>
        /// Modülü ve açık üssü verilen RSA açık anahtarı; yoksa CK_INVALID_HANDLE.
        /// </summary>
        public static uint GetRsaPublicKey(this Capi capi, uint hSession, byte[] modulus, byte[] exponent) {
            return findRsaKey(capi, hSession, CKO.PUBLIC_KEY, modulus, exponent);
        }

        /// <summary>
        /// DSA özel anahtarı: p, q, g ve y değerleri tutan açık anahtar bulunur, aynı CKA_ID'li özel anahtar döner.
        /// </summary>
        public static uint GetDsaPrivateKey(this Capi capi, uint hSession, byte[] p, byte[] q, byte[] g, byte[] y) {
            foreach (uint hPublic in GetObjects(capi, hSession, CKO.PUBLIC_KEY, CKK.DSA)) {
                if (sameInteger(GetBinary(capi, hSession, hPublic, CKA.VALUE), y)
                    && sameInteger(GetBinary(capi, hSession, hPublic, CKA.PRIME), p)
                    && sameInteger(GetBinary(capi, hSession, hPublic, CKA.SUBPRIME), q)
                    && sameInteger(GetBinary(capi, hSession, hPublic, CKA.BASE), g)) {
                    return findPrivateById(capi, hSession, CKK.DSA, GetBinary(capi, hSession, hPublic, CKA.ID));
                }
            }
            return Consts.CK_INVALID_HANDLE;
        }

        /// <summary>
        /// EC özel anahtarı: CKA_EC_POINT'i açık anahtar bitleriyle aynı olan açık anahtar bulunur,
        /// aynı CKA_ID'li özel anahtar döner. CKA_EC_POINT DER OCTET STRING sarılı ya da ham olabilir.
        /// </summary>
        public static uint GetEcdsaPrivateKey(this Capi capi, uint hSession, SubjectPublicKeyInfo publicKeyInfo) {
            byte[] point = publicKeyInfo.SubjectPublicKey.OctetString;
            foreach (uint hPublic in GetObjects(capi, hSession, CKO.PUBLIC_KEY, CKK.EC)) {
                byte[] ecPoint = GetBinary(capi, hSession, hPublic, CKA.EC_POINT);
                if (Arrays.AreEqual(ecPoint, point) || Arrays.AreEqual(unwrapOctetString(ecPoint), point)) {
                    return findPrivateById(capi, hSession, CKK.EC, GetBinary(capi, hSession, hPublic, CKA.ID));
                }
            }
            return Consts.CK_INVALID_HANDLE;
        }

        private static uint[] findObjects(Capi capi, uint hSession, CkAttribute[] template) {
            List<uint> found = new List<uint>();
            capi.FindObjectsInit(hSession, template);
            try {
                uint[] part;
                do {
                    part = capi.FindObjects(hSession, 100);
                    found.AddRange(part);
                } while (part.Length > 0);
            } finally {
                capi.FindObjectsFinal(hSession);
            }
            return found.ToArray();
        }

        private static uint findRsaKey(Capi capi, uint hSession, CKO objectClass, byte[] modulus, byte[] exponent) {
            foreach (uint hKey in GetObjects(capi, hSession, objectClass, CKK.RSA)) {
                if (sameInteger(GetBinary(capi, hSession, hKey, CKA.MODULUS), modulus)
                    && sameInteger(GetBinary(capi, hSession, hKey, CKA.PUBLIC_EXPONENT), exponent)) {
                    return hKey;
                }
            }
            return Consts.CK_INVALID_HANDLE;
        }

        private static uint findPrivateById(Capi capi, uint hSession, CKK keyType, byte[] id) {
            if (id == null) {
                return Consts.CK_INVALID_HANDLE;
            }
            foreach (uint hKey in GetObjects(capi, hSession, CKO.PRIVATE_KEY, keyType)) {
                if (Arrays.AreEqual(GetBinary(capi, hSession, hKey, CKA.ID), id)) {
                    return hKey;
                }
            }
            return Consts.CK_INVALID_HANDLE;
        }

        /// <summary>
        /// İşaretsiz büyük tamsayı karşılaştırması: baştaki sıfır byte'lar yok sayılır.
        /// </summary>
        private static bool sameInteger(byte[] a, byte[] b) {
            if (a == null || b == null) {
                return false;
            }
            int i = 0, j = 0;
            while (i < a.Length && a[i] == 0) i++;
            while (j < b.Length && b[j] == 0) j++;
            if (a.Length - i != b.Length - j) {
                return false;
            }
            for (; i < a.Length; i++, j++) {
                if (a[i] != b[j]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// DER OCTET STRING'in içeriği; OCTET STRING değilse null.
        /// </summary>
        private static byte[] unwrapOctetString(byte[] der) {
            if (der == null) {
                return null;
            }
            try {
                BelmeTo.AsnOctetString octets = new BelmeTo.AsnOctetString();
                octets.Decode(der);
                return octets.Octet;
            } catch (Exception) {
                return null;
            }
        }
    }
}
