using System;

namespace tr.com.welvirex.eimza.api.araclar
{
	/// <summary>
	/// Pairs a content type with a description. The one-argument constructor leaves Aciklama null.
	/// </summary>
	public class IcerikIpuclari
	{

		public IcerikIpuclari (string icerikTipi, string aciklama)
		{
			IcerikTipi = icerikTipi;
			Aciklama = aciklama;
		}

		public IcerikIpuclari (string icerikTipi)
		{
			IcerikTipi = icerikTipi;
			Aciklama = null;
		}

		/// <summary>
		/// Id-data (joint-iso-itu-t(2) us(840) rsadsi(113549) pkcs(1) id-cms(7) id-data(1)) Id'sine sahip IcerikTipini "data" olarak dönderir, diğer icerikTipi 'leri olduğu gibi dönderir.
		/// </summary>
		public string OkunabilirIcerikTipiAl ()
		{
			// Throws NullReferenceException if IcerikTipi is null. Any type other than the default
			// one is returned unchanged.
			if (IcerikTipi.Equals (VARSAYILAN_ICERIK_TIPI)) {
				return "data";
			}

			return IcerikTipi;
		}

		/// <summary>
		/// Desteklenen IcerikTipi='1.2.840.113549.1.7.1'
		/// </summary>
		public const string VARSAYILAN_ICERIK_TIPI = "1.2.840.113549.1.7.1";

		public string IcerikTipi { get; set; }

		public string Aciklama { get; set; }
	}
}
