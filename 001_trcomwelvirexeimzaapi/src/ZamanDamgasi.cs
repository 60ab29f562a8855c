using System;
using ZalneRio;
using CalvoTec;
using ZalveRia;
using tr.com.welvirex.eimza.api.araclar;
using CalvoTec.Archive;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Zaman damgası bilgisini barındıran sınıftır
	/// </summary>
	public sealed class ZamanDamgasi : Arsivlenebilir
	{
		#region Üye Alanlar

		private byte[] veri;
		private ZalneRio.TimeStampValues timeStamp;
		/// <summary>
		/// A lazily filled cache for OzetAlgoritmasi. It stays null until the first read.
		/// </summary>
		private OzetTipi? ozetAlgoritmasi;
		
		#endregion

		#region Yaratıcı metotlar

		/// <summary>
		/// Verilen zaman damgası bilgilerinde ve belirtilen veri için bir <see cref="ZamanDamgasi"/> örneği oluşturur.
		/// </summary>
		/// <param name="tsTokenBytes">Zaman damgası imza verisi</param>
		/// <param name="dataToBeTimestamped">Zaman damgaı damgalanmış veri</param>
		internal ZamanDamgasi(byte[] tsTokenBytes, byte[] dataToBeTimestamped) : this(ZalneRio.TimeStampValues.Create(tsTokenBytes, dataToBeTimestamped))
		{
		}

		internal ZamanDamgasi(ZalneRio.TimeStampValues timeStamp)
		{
			// A null token is rejected here because every property reads timeStamp.
			if (timeStamp == null)
				throw new ArgumentNullException("ZamanDamgasi.ctor(), Parameter name: timeStamp");

			this.timeStamp = timeStamp;
			// The token bytes are read once. Veri returns this same array, so changes made by a
			// caller are visible to later readers.
			veri = timeStamp.GetTokenBytes();
		}
		#endregion

		#region Özel özellikler

		internal ZalneRio.TimeStampValues TimeStampValues
		{
			get { return timeStamp; }
		}

		#endregion

		#region Genel özellikler
		/// <summary>
		/// Zaman damgası seri numarası
		/// </summary>
		public string SeriNo
		{
			get { return timeStamp.SerialNumber; }
		}

		/// <summary>
		/// Zaman damgasını atan ESHS sertifikası
		/// </summary>
		public Sertifika Sertifika
		{
			// A new Sertifika is built on every read.
			get { return new Sertifika(timeStamp.CertInfo.RawData); }
		}

		/// <summary>
		/// Zaman damgasının atıldığı tarih
		/// </summary>
		public DateTime Tarih
		{
			get { return timeStamp.Time; }
		}

		/// <summary>
		/// Zaman damgasına gömülü veri
		/// </summary>
		public byte[] Veri
		{
			get { return veri; }
		}

		/// <summary>
		/// Zaman damgasının hesaplandığı özet algoritması
		/// </summary>
		public OzetTipi OzetAlgoritmasi
		{
			get 
			{
				if (!ozetAlgoritmasi.HasValue)
				{
					// Derived from the hash OID in the token's message imprint and computed only
					// on the first read.
					var ozetTp=new ZalneRio.DigestParameters(timeStamp.TSTInfo.MessageImprint.HashAlgorithm.Algorithm.Value).DigestType;
					ozetAlgoritmasi = AracKutusu.OzetTipiAl(ozetTp);
				}
				
				return ozetAlgoritmasi.Value; 
			}
		}

		#endregion

		#region Herkese açık metotlar

		/// <summary>
		/// Zaman damgasının bilgilerini barındıran stringi üretir
		/// </summary>
		/// <returns>Zaman damgası bilgisini barındıran string</returns>
		public override string ToString()
		{
			return timeStamp.ToString();
		}
		#endregion

		#region Özel metotlar

		internal override KontrolBilgisi GecerliliginiKontrolEt(ApiAyarlari ayarlar)
		{
			Lisans.LisansKontroluYap(LisansTipi.Dogrulama); // lisans doğrulaması

			// The stamp is validated at its own time, not at the current time.
			TimeStampValidator validater = new TimeStampValidator(timeStamp, timeStamp.Time);
			validater.Config = ayarlar.Config;
			Result res = validater.Validate(new VerificationProvider());

			return new KontrolBilgisi(res);
		}

		internal override void ZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler)
		{
			Lisans.LisansKontroluYap(LisansTipi.ZamanDamgasi); // lisans doğrulaması
			// The cast through int relies on ZamanDamgasiTipi and TimeStampType sharing the same
			// numeric values.
			ArchiveManager.DefaultInstance.AddTimeStamp(this.timeStamp, createTsHandler(parametreler),(CalvoTec.TimeStamp.TimeStampType)(int)parametreler.ZamanDamgasiTipi);
		}

		internal override void ArsivReferanslariniEkle()
		{
			Lisans.LisansKontroluYap(LisansTipi.Arsivleme); // lisans doğrulaması
			// References are taken at the current time. ArsivReferansVeDegerleriniEkle uses the
			// caller's time instead.
			ArchiveManager.DefaultInstance.AddArchiveReferences(timeStamp, DateTime.Now);
		}

		internal override void ArsivDegerleriniEkle()
		{
			Lisans.LisansKontroluYap(LisansTipi.Arsivleme); // lisans doğrulaması
			ArchiveManager.DefaultInstance.AddArchiveValues(timeStamp);
		}

		internal override void ArsivReferansVeDegerleriniEkle(DateTime kontrolZamani)
		{
			Lisans.LisansKontroluYap(LisansTipi.Arsivleme); // lisans doğrulaması
			ArchiveManager.DefaultInstance.AddArchiveReferencesAndValues(this.timeStamp, kontrolZamani);
		}
		#endregion
	}
}
