/*
 * Collects encryption settings and mirrors each one into a
 * Welvirex.Pki.Encryption.EncryptionParams created in the constructor. Every setter stores the
 * value in its own field and also writes it to that object. The getters return the stored field,
 * while internal code reads the mirrored object through Parameters. Writing to Parameters directly
 * therefore leaves these getters out of step.
 */
using Welvirex.Pki.Encryption;

namespace tr.com.welvirex.eimza.api.araclar
{
	/// <summary>
	/// The values 1 and 2 are cast to EncryptionMode unchanged, so they must match that enum.
	/// </summary>
	public enum SifrelemeYontemi
	{
		Depo = 1,
		AkilliKart = 2
	}

	public class SifrelemeParametreleri
	{
		private AkilliKart kart;

		private byte[] sertifikaVerisi;

		private string pfxSifre;

		private string anahtarEtiketi;

		private string simetrikSifrelemeAnahtari;

		private SifrelemeYontemi sifrelemeYontemi;

		private SifrelemeAlgoritmasi sifrelemeAlgoritmasi;

		private EncryptionParams parameters;

		public SifrelemeParametreleri ()
		{
			parameters = new EncryptionParams ();
		}

		internal EncryptionParams Parameters {
			get {
				return parameters;
			}
		}

		public AkilliKart Kart {
			get {
				return kart;
			}
			set {
				kart = value;
				// The card's SigningDevice is read once, when the card is assigned, and null
				// clears the device; a later change on the card is not copied over.
				if (kart != null) {
					parameters.Device = kart.SigningDevice;
				}
				else {
					parameters.Device = null;
				}
			}
		}

		public byte[] SertifikaVerisi {
			get {
				return sertifikaVerisi;
			}
			set {
				sertifikaVerisi = value;
				parameters.EncryptionCertificateData = value;
			}
		}

		public string PfxSifre {
			get {
				return pfxSifre;
			}
			set {
				pfxSifre = value;
				parameters.PfxPassword = value;
			}
		}

		public string AnahtarEtiketi {
			get {
				return anahtarEtiketi;
			}
			set {
				anahtarEtiketi = value;
				parameters.LabelOfKey = value;
			}
		}

		public string SimetrikSifrelemeAnahtari {
			get {
				return simetrikSifrelemeAnahtari;
			}
			set {
				simetrikSifrelemeAnahtari = value;
				parameters.SymmetricEncryptionString = value;
			}
		}

		public SifrelemeYontemi SifrelemeYontemi {
			get {
				return sifrelemeYontemi;
			}
			set {
				sifrelemeYontemi = value;
				parameters.EncryptionMode = (Welvirex.Pki.Encryption.EncryptionMode)value;
			}
		}

		public SifrelemeAlgoritmasi SifrelemeAlgoritmasi {
			get {
				return sifrelemeAlgoritmasi;
			}
			set {
				sifrelemeAlgoritmasi = value;
				parameters.EncryptionAlgorithm = (Welvirex.Pki.Encryption.EncryptionAlgorithm)value;
			}
		}
	}
}
