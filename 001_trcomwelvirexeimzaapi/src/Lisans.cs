/*
 * Reads the license file from a URL or local path and checks that it is signed, that its signature
 * verifies, and that the first signer's certificate is in the embedded list. It then splits the
 * signed payload into fields, rejects an expired end date, and turns the product code's letters
 * into a LisansTipi bit mask. LisansKontroluYap runs this load once, keeps the mask in static
 * fields, and on every call throws unless the requested flag bit is present in that mask.
 */
using System;
using System.Net;
using System.IO;
using ZalveRia;
using ZalneRio;
using System.Text;
using CalvoTec;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{

    internal static class Lisans
    {

        /// <summary>
        /// Set only after getLicenceType returns without throwing, so a failed load is attempted
        /// again on the next check.
        /// </summary>
        private static bool lisansTipiAlindi = false;
        private static LisansTipi tip;
        
        /// <summary>
        /// Each entry is compared as text with the Base64 of the first signer certificate's raw
        /// bytes, so an exact byte match is required.
        /// </summary>
        private static readonly string[] base64LicenceSignCerts = {
            "MIIDgDCCAumgAwIBAgIBATANBgkqhkiG9w0BAQUFADCB+zEbMBkGA1UEAwwSRUdBIExpY2VuY2UgU2lnbmVyMRQwEgYDVQQFEwswMjEyMjc0NjIwMDEzMDEGA1UECgwqRUdBIEVsZWt0cm9uaWsgR8O8dmVubGlrIEFsdHlhcMSxc8SxIEEuxZ4uMQwwCgYDVQQMDANFR0ExEjAQBgNVBAcMCcSwc3RhbmJ1bDELMAkGA1UEBhMCVFIxIzAhBgNVBAgMGkVHQSDDnHLDvG4gTGlzYW5zbGFuZMSxcm1hMR0wGwYDVQQLDBRTb2Z0d2FyZSBEZXZlbG9wbWVudDEeMBwGCSqGSIb3DQEJARYPaW5mb0BlZ2EuY29tLnRyMB4XDTA5MDEwNTIyMDAwMFoXDTE5MDEwNTIyMDAwMFowgfsxGzAZBgNVBAMMEkVHQSBMaWNlbmNlIFNpZ25lcjEUMBIGA1UEBRMLMDIxMjI3NDYyMDAxMzAxBgNVBAoMKkVHQSBFbGVrdHJvbmlrIEfDvHZlbmxpayBBbHR5YXDEsXPEsSBBLsWeLjEMMAoGA1UEDAwDRUdBMRIwEAYDVQQHDAnEsHN0YW5idWwxCzAJBgNVBAYTAlRSMSMwIQYDVQQIDBpFR0Egw5xyw7xuIExpc2Fuc2xhbmTEsXJtYTEdMBsGA1UECwwUU29mdHdhcmUgRGV2ZWxvcG1lbnQxHjAcBgkqhkiG9w0BCQEWD2luZm9AZWdhLmNvbS50cjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAiXj0SN2djX1OUeTiAsDD3Kd+tBQ7ME3DVtSxqsDV9xocIl0zCEN2iAip5Ah6yfirFASnNCrFV+QV5RVi6zcMS4BK8KFWTWRdgO9lLoaqq82wN7/Vnag5IDDbpLgdTykSsPQNlUwTe7zrzTw1qr7DRd9GVSBe4CFrzPflxrUINrsCAwEAAaMSMBAwDgYDVR0PAQH/BAQDAgbAMA0GCSqGSIb3DQEBBQUAA4GBAEB63SGho3KcZ8NcslLnZ9tGBOaH4uEYVLlg3x28gyVoeLjZyQzN0ZvqpydQiPFngI6Jp+bMAfHI+l8E6D1AA0Fnx7FgAImNi7K/d2I1QXGJcwESmLZYRUjQlV4W+gbHH0aND8bJgCtIcYQ5tvI2dmfVklkIkBS/fObAxIGy/UE2"};

        private static LisansTipi getLicenceType()
        {
            string licenceRes = ApiAyarlari.VarsayilanAyarlar.LisansDosyasi;
            byte[] docByte =null;
            // The prefix check ignores case, so both http and https locations are downloaded
            // instead of read from disk.
            if (licenceRes.ToLower().StartsWith("http"))
            {
                try
                {
                    WebClient wc = new WebClient();
                    docByte = wc.DownloadData(licenceRes);
                }
                catch (Exception e)
                {
                    throw new Exception("Lisans dosyası [" + licenceRes + "] adresinden indirelemedi: " + e.Message);
                }
            }
            else
            {
                if (!File.Exists(licenceRes))
                {
                    throw new Exception("Lisans dosyası bulunamadı: " + licenceRes);
                }
                docByte = File.ReadAllBytes(licenceRes);
            }

            Document doc = new Document(docByte);

            if (!doc.IsSigned)
            {
                throw new Exception("Lisans dosyası imzasız!");
            }
            // Any nonzero verification code is treated as an invalid signature.
            if (doc.Verify(new VerificationProvider()).Code != 0)
            {
                throw new Exception("Lisans dosyasının imzası geçersiz!");
            }
            
            bool certFound = false;
            foreach (string s in base64LicenceSignCerts)
            {
                // Only the first signature on the document is checked against the embedded
                // certificates.
                if (Convert.ToBase64String(doc.SignatureInfos[0].Certificate.RawData) == s)
                {
                    certFound = true;
                    break;
                }
            }
            if (!certFound)
            {
                throw new Exception("Lisans dosyası üzerindeki sertifika geçersiz!");
            }

            // The payload must split on '~' into exactly four fields; field 1 is the product code
            // and field 3 is the end date.
            string[] licInfo = Encoding.UTF8.GetString(doc.PlainData).Split('~');
            if (licInfo.Length != 4)
            {
                throw new Exception("Geçersiz lisans bilgisi!");
            }
            string producCode = licInfo[1];
            string endDate = licInfo[3];
            // The end date is read as yyyyMMdd, so "20301231" becomes 31 December 2030 at
            // midnight. A shorter or non-numeric value throws here, and that exception is not
            // wrapped in a license message.
            DateTime endingDate = new DateTime(Convert.ToInt32(endDate.Substring(0, 4)), Convert.ToInt32(endDate.Substring(4, 2)), Convert.ToInt32(endDate.Substring(6, 2)));

            // The check compares against midnight of the end date, so the license is already
            // rejected during that day itself.
            if ((endingDate) < DateTime.Now)
            {
                throw new Exception("Lisans süresi dolmuş!");
            }
            int ltType = 0;
            if (producCode.StartsWith("EI-"))
            {
                // Only the part after the "EI-" prefix is decoded into flags.
                ltType = getProducCode(producCode.Substring(3));
            }
            else
            {
                throw new Exception("Lisans dosyasında geçersiz urun bilgisi: " + producCode);
            }

            return (LisansTipi)(ltType);

        }

        private static int getProducCode(string productCode)
        {
            // Each marker adds its bit if it appears anywhere in the code, in any order. For
            // example, "IDS" gives 1|2|64 = 67, and "IZ1A" gives 1|4|8 = 13.
            return (productCode.Contains("I") ? 1 : 0) | (productCode.Contains("D") ? 2 : 0) | (productCode.Contains("Z1") ? 4 : 0) | (productCode.Contains("A") ? 8 : 0) | (productCode.Contains("Z2") ? 16 : 0)
                | (productCode.Contains("X") ? 32 : 0) | (productCode.Contains("S") ? 64 : 0);
        }

        internal static void LisansKontroluYap(LisansTipi lisansTipi)
        {
            if (!lisansTipiAlindi)
            {
                tip = getLicenceType();
                lisansTipiAlindi = true;
            }
            // The requested flag is tested with a bitwise AND, so the check passes if any of its
            // bits is present in the licensed mask.
            if ((tip & lisansTipi) == 0)
            {
                throw new Exception("Bu işlemi yapma yetkiniz yok: " + Enum.GetName(lisansTipi.GetType(), lisansTipi));
            }
        }




    }




}
