using System;
using System.Collections.Generic;
using Welvirex.CryptoHW;

namespace tr.com.welvirex.eimza.api
{
	/**
	* Represents a cardus library and its devices.
	*/
	public sealed class AkilliKartSeti : IDisposable
	{
		private Device device;
		private string kartKutuphanesi;

		/**
		* Construct a new instance of cardus library.
		*/
		public AkilliKartSeti (string kartKutuphanesi) : this (kartKutuphanesi, false)
		{

		}

		/**
		* Construct a new instance of cardus library.
		*/
		public AkilliKartSeti (string kartKutuphanesi, bool kartlariBastanAra) {
			this.kartKutuphanesi = kartKutuphanesi;
			// Opening the library happens here, so a missing or invalid library fails in the
			// constructor.
			this.device = new Device (kartKutuphanesi, kartlariBastanAra);
		}

		/**
		* Returns the device.
		*/
		internal Device Device {
			get { 
				return device; 
			}
		}

		/**
		* Returns the cardus library.
		*/
		public string KartKutuphanesi {
			get {
				return this.kartKutuphanesi;
			}
		}

		/**
		* Returns all smart card devices.
		*/
		public AkilliKart[] AkilliKartlariAl () {
			return AkilliKartlariAl (false);
		}

		/**
		* Returns all smart card devices.
		*/
		public AkilliKart[] AkilliKartlariAl (bool bosKartlariGetirme) {
			// A library with no slots returns null rather than an empty array, so callers must
			// handle both.
			if (device.Slots.Length == 0) {
				return null;
			}

			AkilliKart kart = null;
			Sertifika[] kartinSertifikalari = null;

			List<AkilliKart> kartlar = new List<AkilliKart> ();
			for (int i = 0; i < device.Slots.Length; i++) {
				kart = new AkilliKart (this, i);
				kartinSertifikalari = kart.Sertifikalar;
				// With the filter on, only cards with at least one certificate are kept; with it
				// off, every slot is returned.
				if (bosKartlariGetirme && kartinSertifikalari != null && kartinSertifikalari.Length > 0 || !bosKartlariGetirme) {
					kartlar.Add (kart);
				}
			}

			return kartlar.ToArray ();
		}

		/**
		* Gets the first smart card that holds certificates.
		*/
		internal AkilliKart ImzalamaYapilacakKartiAl ()
		{
			if (device.Slots.Length == 0) {
				return null;
			}

			AkilliKart ret = null;
			Sertifika[] kartinSertifikalari = null;

			// Slots are scanned in order and the first one with certificates is returned; later
			// slots are never inspected.
			for (int i = 0; i < device.Slots.Length; i++) {
				ret = new AkilliKart (this, i);
				kartinSertifikalari = ret.Sertifikalar;
				if (kartinSertifikalari != null && kartinSertifikalari.Length > 0) {
					return ret;
				}
			}

			return null;
		}

		/**
		* Returns a string version of the object.
		*/
		public override string ToString () {
			return this.device.ToString ();
		}

		#region IDisposable implementation
		/**
		* Disposes the device.
		*/
		public void Dispose ()
		{
			// Releases the device; cards and certificates created from this set rely on it and
			// should not be used afterwards.
			device.Dispose ();
		}
		#endregion
	}
}
