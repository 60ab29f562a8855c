/*
 * Obsolete wrapper over CalvoTec XmlSigningParams. Signing mode, store name, store location and
 * certificate hash pass straight through to the wrapped object. Kart and ImzaciSertifika each keep
 * their own field and push the card's SigningDevice or the certificate's CertificateInfo into it,
 * or null when cleared.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using CalvoTec.XmlSigning;

namespace tr.com.welvirex.eimza.api.araclar
{
	/// <summary>
	/// The values 1 to 3 are cast to CalvoTec SigningMode as they are, so their numbering must
	/// match.
	/// </summary>
	public enum XmlImzaYontemi
	{
		SertifikaDeposu = 1,
		AkilliKart = 2,
		Mobil = 3
	}

    [Obsolete("Bu sınıf yerine tr.com.welvirex.eimza.api.xmlimza.XmlImzalamaParametreleri sınıfı kullanılmalı")]
	public class XmlImzalamaParametreleri
	{
		private AkilliKart kart;

		private Sertifika sertifika;
		
		private CalvoTec.XmlSigning.XmlSigningParams _params;

		public XmlImzalamaParametreleri ()
		{
			_params = new CalvoTec.XmlSigning.XmlSigningParams ();
		}

		internal CalvoTec.XmlSigning.XmlSigningParams Parameters {
			get {
				return _params;
			}
		}

		public XmlImzaYontemi ImzaYontemi {
			get {
				return (XmlImzaYontemi)_params.SigningMode;
			}
			set {
				_params.SigningMode = (CalvoTec.XmlSigning.SigningMode)value;
			}
		}

		/// <summary>
		/// Goes into SigningCertificateSha1Hash; the bytes are not checked here.
		/// </summary>
		public byte[] SertifikaOzeti {
			get {
				return _params.SigningCertificateSha1Hash;
			}
			set {
				_params.SigningCertificateSha1Hash = value;
			}
		}

		public StoreName SertifikaDeposu {
			get {
				return _params.StoreName;
			}
			set {
				_params.StoreName = value;
			}
		}

		public StoreLocation DepoYeri {
			get {
				return _params.StoreLocation;
			}
			set {
				_params.StoreLocation = value;
			}
		}

		public AkilliKart Kart {
			get {
				return kart;
			}
			set {
				kart = value;
				if (kart != null) {
					_params.Device = kart.SigningDevice;
				}
				else {
					_params.Device = null;
				}
			}
		}

		public Sertifika ImzaciSertifika {
			get {
				return sertifika;
			}
			set {
				sertifika = value;
				if (sertifika != null) {
					_params.SigningCertificate = sertifika.CertificateInfo;
				}
				else {
					_params.SigningCertificate = null;
				}
			}
		}
	}
}
