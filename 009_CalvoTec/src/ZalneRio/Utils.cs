/*
 * Shared helpers for the signing code, none of which keep state. They cover byte and time
 * comparison, parsing of ISO-style time strings, and HTTP download. They also map between
 * timestamp attribute OIDs and TimeStampType. The rest build a default signed-attribute set,
 * format bytes as hex, and check a stored hash reference against data.
 */
using System;
using System.Collections.Generic;
using CalvoTec.TimeStamp;
using ZalneRio.BasicInterfaces;
using BelmeTo.CMS;
using BelmeTo.ESF;
using BelmeTo.X509;
using System.Net;
using BelmeTo;

namespace ZalneRio
{
    /// <summary>
    /// Ortak kullanılan metodlar
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Null equals only null; otherwise the arrays must have equal length and identical bytes
        /// in the same order.
        /// </summary>
        public static bool AreEqual(byte[] f, byte[] s)
        {
            if (f == null && s == null)
                return true;

            if (f == null || s == null)
                return false;

            if (f.Length != s.Length)
                return false;

            for (int i = 0; i < f.Length; ++i)
                if (f[i] != s[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Iki tarihi karsilastirir
        /// </summary>
        /// <returns>Esitse 0, date1 > date2 ise 1, date1 &lt; date2 ise -1</returns>
        public static int CompareDateTime(DateTime date1, DateTime date2)
        {
            // Both values go through ToUniversalTime, so a local and a UTC value for the same
            // instant compare as 0, and values of unspecified kind are treated as local.
            if (date1.ToUniversalTime() == date2.ToUniversalTime())
                return 0;
            if (date1.ToUniversalTime() < date2.ToUniversalTime())
                return -1;
            return 1;
        }

        /// <summary>
        /// Builds a ParseExact format from the string's shape. The count of fraction digits after
        /// '.' sets how many 'f's are used, a trailing 'Z' adds Z, and a '+' or '-' offset adds
        /// zzz. A time with fraction "123" followed by "+03:00" gives 3 = (index of '+') - (index
        /// of '.') - 1 digits, so the format ends in ".fffzzz".
        /// </summary>
        public static DateTime ConvertStringToDate(String zaman)
        {
            String pattern = "fffffffffff";
            String formatPattern = "";

            int noktaIndex = zaman.IndexOf(".");
            int zamanSonIndex = zaman.IndexOf("+");
            if (zamanSonIndex == -1)
            {
                int tIndex = zaman.IndexOf("T");
                // With no '+', the search for '-' starts at 'T', so the dashes in the date part
                // are not taken for a negative offset.
                zamanSonIndex = zaman.IndexOf("-", tIndex);
            }
            if (zamanSonIndex == -1 && noktaIndex > -1)
                zamanSonIndex = zaman.IndexOf("-", noktaIndex);
            if (zaman.EndsWith("Z"))
                formatPattern = "Z";
            else if (zamanSonIndex > -1)
                formatPattern = "zzz";

            if (noktaIndex > -1)
            {
                if (zamanSonIndex > -1)
                    formatPattern = "." + pattern.Substring(0, zamanSonIndex - noktaIndex - 1) + formatPattern;
                else
                {
                    String kesirKismi = zaman.Substring(noktaIndex + 1);
                    // With no offset, the fraction runs to the end of the string, minus any
                    // trailing Z.
                    kesirKismi = kesirKismi.Replace("Z", "");
                    formatPattern = "." + pattern.Substring(0, kesirKismi.Length) + formatPattern;
                }
            }

            return DateTime.ParseExact(zaman, "yyyy'-'MM'-'dd'T'HH':'mm':'ss" + formatPattern, System.Globalization.CultureInfo.CurrentCulture);
        }

        public static Byte[] DownloadFrom(String url, IWebProxy proxy)
        {
            var web = new WebClient();

            // Without a proxy the WebClient default is kept; the download is synchronous and
            // returns the whole response body.
            if (proxy != null)
                web.Proxy = proxy;

            return web.DownloadData(url);
        }

        public static TimeStampType GetTimeStampType(String oid)
        {
            // Two different OIDs map to Archive, and any unrecognised OID gives None.
            if (oid == "1.2.840.113549.1.9.16.2.14")
                return TimeStampType.Signature;
            if (oid == "1.2.840.113549.1.9.16.2.25")
                return TimeStampType.CAdES_X_T1;
            if (oid == "1.2.840.113549.1.9.16.2.26")
                return TimeStampType.CAdES_X_T2;
            if (oid == "1.2.840.113549.1.9.16.2.48" || oid == "1.2.840.113549.1.9.16.2.27")
                return TimeStampType.Archive;
            if (oid == "1.2.840.113549.1.9.16.2.20")
                return TimeStampType.Content;
            return TimeStampType.None;
        }

        /// <summary>
        /// Reverse mapping: Archive always yields the .27 OID, and Content or None yield an empty
        /// string, so .48 and Content values do not round-trip.
        /// </summary>
        public static String GetTimeStampOid(TimeStampType type)
        {
            if (type == TimeStampType.Signature)
                return "1.2.840.113549.1.9.16.2.14";
            if (type == TimeStampType.CAdES_X_T1)
                return "1.2.840.113549.1.9.16.2.25";
            if (type == TimeStampType.CAdES_X_T2)
                return "1.2.840.113549.1.9.16.2.26";
            if (type == TimeStampType.Archive)
                return "1.2.840.113549.1.9.16.2.27";
            return String.Empty;
        }

        /// <summary>
        /// CMS yapısı üzerinde oluşturulan signer info attribute'larını oluşturur.
        /// </summary>
        /// <param name="data">İmzalanan veri</param>
        /// <param name="signerCert">İmzalayan sertifika</param>
        /// <returns>Imzalayan sertifika referansları</returns>
        public static SignedAttributes buildSignedAttributes(Byte[] data, Byte[] signerCert)
        {
            // Attributes are added in this order: message digest (SHA-1 of the data), content type
            // id-data, then signing certificate, all using the same SHA-1 digester.
            List<Pkcs9Attribute> attrs = new List<Pkcs9Attribute>();
            SignedAttributes attrsArray = new SignedAttributes();

            DotNetSha1Digestor dg = new DotNetSha1Digestor();

            MessageDigestAttr hashattr = new MessageDigestAttr();
            hashattr.HashValue = dg.Digest(data);
            attrs.Add(hashattr);

            ContentTypeAttr ctattr = new ContentTypeAttr();
            ctattr.Type = "1.2.840.113549.1.7.1";
            attrs.Add(ctattr);

            SigningCertificateAttr singingCertAttr = new SigningCertificateAttr(dg, signerCert);
            attrs.Add(singingCertAttr);

            foreach (var attr in attrs)
                attrsArray.Add(attr.ToAsnAttribute());

            return attrsArray;
        }

        public static String ToHex(Byte[] data)
        {
            // BitConverter gives upper-case pairs joined by '-'; after lowering and replacing,
            // {0x0A, 0x1B} becomes "0a 1b".
            return BitConverter.ToString(data).ToLower().Replace("-", " ");
        }

        internal static Result CheckReference(OtherHash referenceData, Byte[] valueData)
        {
            Result result = new Result("CheckReference", ResultCode.Success);

            Byte[] refereceDataDigest;
            IDigest digest;
            // The algorithm-and-value form names its own digest algorithm, while the bare-value
            // form implies SHA-1. The check succeeds only if the digest of valueData matches the
            // stored hash byte for byte.
            if (referenceData.Type == OtherHashType.OtherHash)
            {
                digest = new DotNetDigestFactory().GetInstance(new DigestParameters(((OtherHashAlgAndValue)referenceData.Value).HashAlgorithm));
                refereceDataDigest = ((OtherHashAlgAndValue)referenceData.Value).HashValue.Octet;
            }
            else
            {
                digest = new DotNetSha1Digestor();
                refereceDataDigest = ((OtherHashValue)referenceData.Value).Octet;
            }

            /*kontrol yapılıyor*/
            if (Asn1.Utils.AreEqual(digest.Digest(valueData), refereceDataDigest))
            {
                result.Code = ResultCode.Success;
                result.Message = "Degere ait referans mevcut.";
            }
            else
            {
                result.Code = ResultCode.Error;
                result.Message = "Degere ait referans bulunamadi!";
            }

            return result;
        }
    }
}
