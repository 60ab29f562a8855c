/*
 * Wraps CalvoTec PdfSigningParams so callers set PDF signing options through Turkish-named
 * members. Most properties read and write straight through to the single PdfSigningParams created
 * in the constructor. ZamanDamgasiParametreleri and Arsivle are held only in this object. Internal
 * code reaches the wrapped instance through Parameters, and the nested classes supply string
 * constants for Layer2FontBelirle.
 */
using CalvoTec.PdfSigning;

namespace tr.com.welvirex.eimza.api.araclar
{
	/// <summary>
	/// The values 0 to 3 are cast directly to PdfSignatureCertificateLevel, so they must stay
	/// aligned with that enum's numbering.
	/// </summary>
	public enum PdfImzaSertifikaSeviyesi
	{
		Sertifikasiz = 0,
		SertifikaliDegistirilemez = 1,
		SertifikaliFormDoldurma = 2,
		SertifikaliFormDoldurmaVeDipNot = 3
	}

	/// <summary>
	/// ImzaCizimModuBelirle casts these values directly to PdfSignatureRenderMode, so the numbering
	/// 0 to 2 must match.
	/// </summary>
	public enum PdfImzaCizimModu
	{
		Aciklama = 0,
		AdAciklama = 1,
		GrafikAciklama = 2
	}

	public class PdfImzalamaParametreleri
	{
		private CalvoTec.PdfSigning.PdfSigningParams _params;
		/// <summary>
		/// Stays null until set and is never written into _params by this class.
		/// </summary>
		private ZamanDamgasiParametreleri zdp = null;
		private bool arsivle = false;

		public PdfImzalamaParametreleri ()
		{
			_params = new CalvoTec.PdfSigning.PdfSigningParams ();
		}

		/// <summary>
		/// Returns the live wrapped object, not a copy, so changes made through it show in these
		/// properties and the reverse.
		/// </summary>
		internal CalvoTec.PdfSigning.PdfSigningParams Parameters {
			get {
				return _params;
			}
		}

		public ZamanDamgasiParametreleri ZamanDamgasiParametreleri {
			get {
				return zdp;
			}
			set {
				zdp = value;
			}
		}

		public bool Acro6Layer {
			get {
				return _params.Acro6Layer;
			}
			set {
				_params.Acro6Layer = value;
			}
		}

		public PdfImzaSertifikaSeviyesi SertifikaSeviyesi {
			get {
				// The C# enum cast does not validate, so a library value outside 0..3 passes
				// through unnamed.
				return (PdfImzaSertifikaSeviyesi)_params.CertificateLevel;
			}
			set {
				_params.CertificateLevel = (PdfSignatureCertificateLevel)value;
			}
		}

		public int OnBellek {
			get {
				return _params.CSize;
			}
			set {
				_params.CSize = value;
			}
		}

		public float ResimOrani {
			get {
				return _params.ImageScale;
			}
			set {
				_params.ImageScale = value;
			}
		}

		public string Yer {
			get {
				return _params.Location;
			}
			set {
				_params.Location = value;
			}
		}

		public int Sayfa {
			get {
				return _params.Page;
			}
			set {
				_params.Page = value;
			}
		}

		public string Amac {
			get {
				return _params.Reason;
			}
			set {
				_params.Reason = value;
			}
		}

		public string Aciklama {
			get {
				return _params.Layer2Text;
			}
			set {
				_params.Layer2Text = value;
			}
		}

		public bool Arsivle {
			get {
				return this.arsivle;
			}
			set {
				this.arsivle = value;
			}
		}

		/// <summary>
		/// Corners are given lower-left then upper-right and are forwarded in that order to
		/// SetSignatureArea.
		/// </summary>
		public void ImzaAlaniBelirle (float solAltX, float solAltY, float sagUstX, float sagUstY)
		{
			_params.SetSignatureArea (solAltX, solAltY, sagUstX, sagUstY);
		}

		public void ResimBelirle (byte[] resim)
		{
			_params.SetImageBytes (resim);
		}

        public void ImzaCizimModuBelirle(PdfImzaCizimModu mod)
        {
            _params.SetRenderMode((PdfSignatureRenderMode)mod);
        }

        /// <summary>
        /// PdfFontAdi and PdfFontRengi supply the string constants for fontAdi and fontRengi; all
        /// five arguments are forwarded unchanged.
        /// </summary>
        public void Layer2FontBelirle(string fontAdi, string encoding, int fontBoyu, int fontStili, string fontRengi)
        {
            _params.SetLayer2Font(fontAdi, encoding, fontBoyu, fontStili, fontRengi);
        }

        /// <summary>
        /// Standard PDF font names passed as plain strings.
        /// </summary>
        public class PdfFontAdi
        {
            public const string COURIER = "Courier";
            public const string COURIER_BOLD = "Courier-Bold";
            public const string COURIER_BOLDOBLIQUE = "Courier-BoldOblique";
            public const string COURIER_OBLIQUE = "Courier-Oblique";
            public const string HELVETICA = "Helvetica";
            public const string HELVETICA_BOLD = "Helvetica-Bold";
            public const string HELVETICA_BOLDOBLIQUE = "Helvetica-BoldOblique";
            public const string HELVETICA_OBLIQUE = "Helvetica-Oblique";
            public const string SYMBOL = "Symbol";
            public const string TIMES = "Times";
            public const string TIMES_BOLD = "Times-Bold";
            public const string TIMES_BOLDITALIC = "Times-BoldItalic";
            public const string TIMES_ITALIC = "Times-Italic";
            public const string TIMES_ROMAN = "Times-Roman";
            public const string ZAPFDINGBATS = "ZapfDingbats";
        }

        /// <summary>
        /// Colour names as upper-case strings; the wrapped library interprets them.
        /// </summary>
        public class PdfFontRengi
        {
            public const string BLACK = "BLACK";
            public const string BLUE = "BLUE";
            public const string CYAN = "CYAN";
            public const string DARK_GRAY = "DARK_GRAY";
            public const string GRAY = "GRAY";
            public const string GREEN = "GREEN";
            public const string LIGHT_GRAY = "LIGHT_GRAY";
            public const string MAGENTA = "MAGENTA";
            public const string ORANGE = "ORANGE";
            public const string PINK = "PINK";
            public const string RED = "RED";
            public const string WHITE = "WHITE";
            public const string YELLOW = "YELLOW";
        }
	}
}
