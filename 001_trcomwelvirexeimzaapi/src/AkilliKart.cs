using System;
using System.Collections.Generic;
using ZalneRio;
using SeltaTo.Exceptions;
using Welvirex.CryptoHW;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
	/**
	* Represents a smart card.
	*/
	public sealed class AkilliKart
	{
		private AkilliKartSeti kartSeti;
		private KartOkuyucu kartOkuyucu;
		private int slotIndex;
		private bool oturumAcikMi;

		/**
		* An internal constructor.
		*/
		internal AkilliKart (AkilliKartSeti kartSeti, int slotIndex)
		{
			this.kartSeti = kartSeti;
			this.slotIndex = slotIndex;
			this.oturumAcikMi = false;
			// The reader is built once per card, so KartOkuyucu always returns the same instance
			// for this slot.
			this.kartOkuyucu = new KartOkuyucu (this, kartSeti.Device.DeviceInfo, slotIndex);
		}

		/**
		* kartSeti.KartKutuphanesi.
		*/
		public string KartKutuphanesi {
			get {
				return kartSeti.KartKutuphanesi;
			}
		}

		/**
		* Provides basic functionalities of signing device.
		*/
		public KartOkuyucu KartOkuyucu {
			get {
				return kartOkuyucu;
			}
		}

		/**
		* Returns the installed cardus library.
		*/
		public AkilliKartSeti KartSeti {
			get { 
				return kartSeti; 
			}
		}

		/**
		* Returns slot id of device.
		*/
		internal uint SlotId {
			get { 
				// Reads the slot through the device, so the index must still be valid for the
				// device's current slot list.
				return SigningDevice.Slots [slotIndex].Id;
			} 
		}

		/**
		* Gets an array of certificates stored on card.
		*/
		public Sertifika[] Sertifikalar {
			get {
				List<CertificateInfo> signCerts = kartSeti.Device.Slots [slotIndex].Certificates;
				// An empty slot yields null rather than an empty array; callers must check for
				// null before taking Length.
				if (signCerts.Count == 0) {
					return null;
				}

				List<Sertifika> certs = new List<Sertifika> ();
				foreach (CertificateInfo signCert in signCerts) {
					// Each certificate keeps a back reference to this card, so it can be used for
					// signing on the same slot.
					certs.Add (new Sertifika (signCert.RawData, this));
				}

				return certs.ToArray ();
			}
		}

		/**
		* Returns whether or not login to device session is successfull
		*/
		public bool OturumAcikMi {
			get { 
				return this.oturumAcikMi;
			}
		}

		/**
		* If Oturum acma is failed, returns this message.
		*/
		public string OturumAcmaHatasi {
			get {
				// The error is looked up by slot id, so it reflects only the last login attempt on
				// this slot.
				return kartSeti.Device.GetLoginError (SlotId);
			} 
		}

		/**
		* Login to device session.
		* true if successfull, false otherwise.
		*/
		public bool OturumAc (string pin) {
			try {
				// A failed login leaves the flag false; only a locked PIN turns into an exception.
				this.oturumAcikMi = kartSeti.Device.Login (kartSeti.Device.Slots [slotIndex], pin);
			} catch (PinLockedException e) {
				// A locked PIN is rethrown as the library's own type, so callers do not depend on
				// the card library's exceptions.
				throw new PinBlokHatasi (e);
			}
			return this.oturumAcikMi;
		}

	    public bool OturumAc(string pin, bool useCryptoUser)
	    {
	        try
	        {
	            if (useCryptoUser)
	            {
	                this.oturumAcikMi =
	                    kartSeti.Device.Login(kartSeti.Device.Slots[slotIndex], pin, useCryptoUser);
	            }
	            else
	            {
	                // Without the crypto user, this is the same as the single-argument login,
	                // including its PIN lock handling.
	                this.oturumAcikMi = OturumAc(pin);
	            }

	        }
	        catch (PinLockedException e)
	        {
	            throw new PinBlokHatasi(e);
	        }
	        return this.oturumAcikMi;
	    }

        /// <summary>
        /// Login to device session with islunav6 parameter
        /// </summary>
        /// <param name="pin">Cihaz session Pin'i</param>
        /// <param name="useCryptoUser">CryptoUser mi/User mi</param>
        /// <param name="isLunaV6">Yeni Luna Java v6 kütüphanesi mi?</param>
        /// <returns>True or False</returns>
        public bool OturumAc(string pin, bool useCryptoUser, bool isLunaV6)
        {
            try
            {
                if (useCryptoUser)
                {
                    // The isLunaV6 argument is passed to the device on the crypto user path.
                    this.oturumAcikMi =
                        kartSeti.Device.Login(kartSeti.Device.Slots[slotIndex], pin, useCryptoUser, isLunaV6);
                }
                else
                {
                    // As with the two-argument form, the plain user login ignores the extra flags.
                    this.oturumAcikMi = OturumAc(pin);
                }
            }
            catch (PinLockedException e)
            {
                throw new PinBlokHatasi(e);
            }
            return this.oturumAcikMi;
        }
		/**
		* Logouts device session.
		*/
		public void OturumKapat () {
			// Logs out at device level, and the oturumAcikMi flag is cleared.
			kartSeti.Device.Logout ();
			this.oturumAcikMi = false;
		}

		/**
		* kartSeti.Device.
		*/
		internal Device SigningDevice {
			get {
				return kartSeti.Device;
			}
		}

		/**
		* A string version of the object.
		*/
		public override string ToString ()
		{
			// Example: manufacturer "X" on slot index 2 prints "X :: 2".
			return String.Format ("{0} :: {1}", SigningDevice.DeviceInfo.ManufacturerID, slotIndex);
		}

		/**
		* Return all smart cards in device with default settings.
		*/
		public static AkilliKart[] BilgisayaraTakiliAkilliKartlariAl ()
		{
			return BilgisayaraTakiliAkilliKartlariAl (ApiAyarlari.VarsayilanAyarlar, false);
		}

		/**
		* Returns all smart cards in device with given settings.
		*/
		public static AkilliKart[] BilgisayaraTakiliAkilliKartlariAl (ApiAyarlari ayarlar)
		{
			return BilgisayaraTakiliAkilliKartlariAl (ayarlar, false);
		}

		/**
		* Returns all smart cards in device with default options.
		*/
		public static AkilliKart[] BilgisayaraTakiliAkilliKartlariAl (bool bosKartlariGetirme)
		{
			return BilgisayaraTakiliAkilliKartlariAl (ApiAyarlari.VarsayilanAyarlar, bosKartlariGetirme);
		}

		/**
		* Returns all smart cards in device with given options.
		*/
		public static AkilliKart[] BilgisayaraTakiliAkilliKartlariAl (ApiAyarlari ayarlar, bool bosKartlariGetirme)
		{
			List<AkilliKart> kartlar = new List<AkilliKart> ();

			// The setting may list several card libraries separated by '#', for example
			// "a.dll#b.dll" gives two entries.
			string[] kartKutuphaneleri = ayarlar.KartKutuphaneleri.Split ('#');
			AkilliKart[] kutuphaneKartlari = null;

			foreach (string kKutuphanesi in kartKutuphaneleri) {
				try {
					// Each library is opened with a fresh card search, so cards inserted since the
					// last call are found.
					AkilliKartSeti kartSeti = new AkilliKartSeti (kKutuphanesi, true);
					kutuphaneKartlari = kartSeti.AkilliKartlariAl (bosKartlariGetirme);
					if (kutuphaneKartlari != null) {
						kartlar.AddRange (kutuphaneKartlari);
					}
				} catch {
				}
			}

			return kartlar.ToArray ();
		}

		/**
		* Gets the first smart card that holds certificates.
		*/
		internal static AkilliKart ImzalamaYapilacakKartiAl (ApiAyarlari ayarlar)
		{
			string[] kartKutuphaneleri = ayarlar.KartKutuphaneleri.Split ('#');
			AkilliKart ret = null;

			foreach (string kKutuphanesi in kartKutuphaneleri) {
				try {
					AkilliKartSeti kartSeti = new AkilliKartSeti (kKutuphanesi, true);
					// Libraries are tried in the listed order, and the first card that holds
					// certificates wins.
					ret = kartSeti.ImzalamaYapilacakKartiAl ();
					if (ret != null) {
						return ret;
					}
				} catch {
				}
			}

			// Null when no library holds a card with certificates.
			return ret;
		}
	}
}
