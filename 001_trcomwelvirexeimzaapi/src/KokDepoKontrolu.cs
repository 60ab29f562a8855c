using System;
using System.IO;
using System.Collections.Generic;
using ZalneRio;
using tr.com.welvirex.eimza.api.araclar;
using System.Text;

namespace tr.com.welvirex.eimza.api
{
	/**
	 * İmzalı kök sertifika deposu bulunur ve içeriği imza dosyası ile kontrol edilir.
     */
	internal static class KokDepoKontrolu
	{
		private static LisansTipi tip;

		/**
         * Kök depo kontrolünün sonucunu döndürür; boş ise depo geçerlidir.
         */
        private static string getControlResult ()
		{
			// Both trailing slash kinds are removed so the paths built below do not get a doubled
			// separator.
			string kdepo = araclar.ApiAyarlari.VarsayilanAyarlar.KokSertifikaDeposu;
			if (kdepo.EndsWith ("\\")) {
				kdepo = kdepo.Substring (0, kdepo.Length - 1);
			}
			if (kdepo.EndsWith ("/")) {
				kdepo = kdepo.Substring (0, kdepo.Length - 1);
			}
			
            //kontrol imza dosyasinin varligi
            string signFilePath = kdepo + "\\RootCertsList.txt.p7s";
            if (!File.Exists(signFilePath))
            {
                return "Kök imza dosyası bulunamadı: " + signFilePath;
            }
			
			//imza dosyası okunur ve imzası doğrulanır
			byte[] signFileByte = File.ReadAllBytes(signFilePath);
			ZalneRio.Document signFile = new ZalneRio.Document(signFileByte);
			if (!signFile.IsSigned)
			{
				return "Kök imza dosyası imzasız!";
			}
			// The signature is checked first, then the signer must be one of the embedded
			// certificates; a valid signature from any other signer is rejected.
			if (signFile.Verify(new ZalveRia.VerificationProvider()).Code != ResultCode.Valid)
			{
				return "Kök imza dosyasının imzası geçersiz!";
			}
			bool b = false;
			foreach (string s in base64LicenceSignCerts)
			{
				//imza dosyasını imzalayan sertifikanın base64 dogrulaması.
				if (Convert.ToBase64String(signFile.SignatureInfos[0].Certificate.RawData) == s)
				{
					b = true;
					break;
				}
			}
			if (!b)
			{
				return "Kök imza dosyası üzerindeki sertifika geçersiz!";
			}
			// Trimming drops a final newline, so a trailing line does not count as an extra entry;
			// a list written with CRLF keeps its '\r' until each line is trimmed below.
			string plainTextData = Encoding.UTF8.GetString(signFile.PlainData).Trim();
			string[] satirlar =  plainTextData.Split('\n');
						
			//isim ve ozet değerlerinin belirtilmesi ve kontrolü
			List<FileInfo> certList = new List<FileInfo>();
			DirectoryInfo depoDir = new DirectoryInfo(kdepo);
			foreach (FileInfo fi in depoDir.GetFiles()) {
				// The match is case sensitive, so ".CER" files are neither counted nor listed.
				if (fi.Name.EndsWith(".cer") || fi.Name.EndsWith(".crt"))
				{
					certList.Add(fi);
				}
			}
			// kok dosyadaki kayit sayisi ile bulunan dosya sayisi ayni degil.
			if (certList.Count != satirlar.Length)
			{
				return "Kök imza dosyası içindeki sertifika sayısı farklı!";
			}

			foreach (string isimOzetValue in satirlar)
			{
				//isim ve ozet değerlerinin ayrılması ve dosyalar ile kontrolü
				string[] isimOzetArray = isimOzetValue.Trim().Split(' ');
				// Each line is "name hash" with a single space; the file is read relative to the
				// store folder.
				byte[] bytea = File.ReadAllBytes(kdepo +"\\"+isimOzetArray[0]);
				ZalneRio.DotNetSha1Digestor digestor = new ZalneRio.DotNetSha1Digestor();
				byte[] hashValue = digestor.Digest(bytea);
				// The SHA-1 hash is compared as uppercase hex with no spaces, so the list must use
				// that form.
				if (AracKutusu.HexaDecimalStringeCevir(hashValue).Replace(" ", "").ToUpper() != isimOzetArray[1])
				{
					return "Kök imza dosyasındaki özet değeri uyuşmuyor! "+ isimOzetArray[0];
				}
			}
			// An empty string means the store passed.
			return "";
		}
		
		private static bool kokKontroluYapildi = false;

		/**
		 * Used for control of root cert lists.
		 */
		internal static string KokKontroluYap () {
			string result = "";
			// The check runs until it passes once; after that, later calls return an empty
			// string.
			if (!kokKontroluYapildi) {
				result = getControlResult ();
				kokKontroluYapildi = (result == "");
			}
			return result;
		}
		
		private static string[] base64LicenceSignCerts = new string[]{
"MIIDgDCCAumgAwIBAgIBATANBgkqhkiG9w0BAQUFADCB+zEbMBkGA1UEAwwSRUdBIExpY2VuY2UgU2lnbmVyMRQwEgYDVQQFEwswMjEyMjc0NjIwMDEzMDEGA1UECgwqRUdBIEVsZWt0cm9uaWsgR8O8dmVubGlrIEFsdHlhcMSxc8SxIEEuxZ4uMQwwCgYDVQQMDANFR0ExEjAQBgNVBAcMCcSwc3RhbmJ1bDELMAkGA1UEBhMCVFIxIzAhBgNVBAgMGkVHQSDDnHLDvG4gTGlzYW5zbGFuZMSxcm1hMR0wGwYDVQQLDBRTb2Z0d2FyZSBEZXZlbG9wbWVudDEeMBwGCSqGSIb3DQEJARYPaW5mb0BlZ2EuY29tLnRyMB4XDTA5MDEwNTIyMDAwMFoXDTE5MDEwNTIyMDAwMFowgfsxGzAZBgNVBAMMEkVHQSBMaWNlbmNlIFNpZ25lcjEUMBIGA1UEBRMLMDIxMjI3NDYyMDAxMzAxBgNVBAoMKkVHQSBFbGVrdHJvbmlrIEfDvHZlbmxpayBBbHR5YXDEsXPEsSBBLsWeLjEMMAoGA1UEDAwDRUdBMRIwEAYDVQQHDAnEsHN0YW5idWwxCzAJBgNVBAYTAlRSMSMwIQYDVQQIDBpFR0Egw5xyw7xuIExpc2Fuc2xhbmTEsXJtYTEdMBsGA1UECwwUU29mdHdhcmUgRGV2ZWxvcG1lbnQxHjAcBgkqhkiG9w0BCQEWD2luZm9AZWdhLmNvbS50cjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAiXj0SN2djX1OUeTiAsDD3Kd+tBQ7ME3DVtSxqsDV9xocIl0zCEN2iAip5Ah6yfirFASnNCrFV+QV5RVi6zcMS4BK8KFWTWRdgO9lLoaqq82wN7/Vnag5IDDbpLgdTykSsPQNlUwTe7zrzTw1qr7DRd9GVSBe4CFrzPflxrUINrsCAwEAAaMSMBAwDgYDVR0PAQH/BAQDAgbAMA0GCSqGSIb3DQEBBQUAA4GBAEB63SGho3KcZ8NcslLnZ9tGBOaH4uEYVLlg3x28gyVoeLjZyQzN0ZvqpydQiPFngI6Jp+bMAfHI+l8E6D1AA0Fnx7FgAImNi7K/d2I1QXGJcwESmLZYRUjQlV4W+gbHH0aND8bJgCtIcYQ5tvI2dmfVklkIkBS/fObAxIGy/UE2",
		};
	}
}
