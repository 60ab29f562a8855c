/*
 * Builds a signature policy profile from an identifier, a digest of a policy XML file on disk,
 * that digest's algorithm OID and a policy URI. TanimliProfiliAl picks the file, id and URI for
 * P2, P3 or P4. profilOlustur then reads the file from
 * ApiAyarlari.VarsayilanAyarlar.ImzaProfilleriDizini and hashes it. Every property has a private
 * setter, so the values are fixed after construction.
 */
using System;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class ImzaProfili
	{
		public string Id { get; private set; }

		public byte[] Ozet { get; private set; }

		public string Algoritma { get; private set; }

		public string SPuri { get; private set; }

		private const OzetTipi VARSAYILAN_OZET = OzetTipi.SHA256;

		public ImzaProfili (string profilId, string ozetAlgoritmasi, byte[] ozetDegeri, string profilUri)
		{
            
			Id = profilId;
			Algoritma = ozetAlgoritmasi;
			Ozet = ozetDegeri;
			SPuri = profilUri;
		}

        /// <summary>
        /// Belirlenmiş profili döndürür. NOT: P1 profili desteklenmiyor.
        /// </summary>
		public static ImzaProfili TanimliProfiliAl (TanimliImzaProfilleri profil)
		{
			string profilId;
			string profilKonum;
			string imzaPolitikaKodUrl;
			
            // Each file name is the profile id with dots replaced by underscores and "cades_" in
            // front, e.g. P3's id 2.16.792.1.61.0.1.5070.3.2.1 gives
            // cades_2_16_792_1_61_0_1_5070_3_2_1.xml.
            switch (profil) {
                case TanimliImzaProfilleri.P2:
				    profilKonum = System.IO.Path.Combine (ApiAyarlari.VarsayilanAyarlar.ImzaProfilleriDizini, "cades_2_16_792_1_61_0_1_5070_3_1_1.xml");
				    profilId = "2.16.792.1.61.0.1.5070.3.1.1";
				    imzaPolitikaKodUrl = "http://www.eimza.gov.tr/EimzaPolitikalari/CMS_216792161015070311.xml";
                break;
                case TanimliImzaProfilleri.P3:
				    profilKonum = System.IO.Path.Combine (ApiAyarlari.VarsayilanAyarlar.ImzaProfilleriDizini, "cades_2_16_792_1_61_0_1_5070_3_2_1.xml");
				    profilId = "2.16.792.1.61.0.1.5070.3.2.1";
				    imzaPolitikaKodUrl = "http://www.eimza.gov.tr/EimzaPolitikalari/CMS_216792161015070321.xml";
                break;
                case TanimliImzaProfilleri.P4:
				    profilKonum = System.IO.Path.Combine (ApiAyarlari.VarsayilanAyarlar.ImzaProfilleriDizini, "cades_2_16_792_1_61_0_1_5070_3_3_1.xml");
				    profilId = "2.16.792.1.61.0.1.5070.3.3.1";
				    imzaPolitikaKodUrl = "http://www.eimza.gov.tr/EimzaPolitikalari/CMS_216792161015070331.xml";
                break;
                case TanimliImzaProfilleri.P1:
                    throw new System.ArgumentException("P1 Profili Desteklenmiyor");
                default:
			        throw new ArgumentException ("Desteklenmeyen Profil");
			}

			// SHA256 is passed for every profile, so Ozet is a 32-byte SHA-256 value.
			return profilOlustur (profilId, OzetTipi.SHA256, profilKonum, imzaPolitikaKodUrl);
		}

		private static ImzaProfili profilOlustur (string profilId, OzetTipi ozetTipi, string profilKonum, string profilUri)
		{
			// The raw file bytes are hashed, so any byte change in the XML, even whitespace,
			// changes Ozet. A missing file makes ReadAllBytes throw.
			byte[] dtbs = System.IO.File.ReadAllBytes (profilKonum);

			ZalneRio.IDigest digestor = tr.com.welvirex.eimza.api.araclar.Ozet.CreateDigestor (ozetTipi);

			byte [] ozet = digestor.Digest(dtbs);

			// Algoritma is read from the same digestor's algorithm identifier, so the OID matches
			// the hash that produced Ozet.
			return new ImzaProfili(profilId, ((BelmeTo.AlgorithmIdentifier)digestor.Algorithm).Algorithm.Value,ozet,profilUri);
		}
	}
}
