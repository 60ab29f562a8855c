/*
 * Mutable holder of a content type string and two byte arrays. The parameterless constructor
 * leaves all three null, and the other stores the given array references, so later changes to the
 * caller's arrays show here.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public class IcerikReferansi
	{

		public IcerikReferansi () { }

		public IcerikReferansi (string icerikTipi, byte[] imzaliIcerikTanimlayici, byte[] kaynakImzaDegeri)
		{
			IcerikTipi = icerikTipi;
			ImzaliIcerikTanimlayici = imzaliIcerikTanimlayici;
			KaynakImzaDegeri = kaynakImzaDegeri;
		}

		public string IcerikTipi { get; set; }

		public byte[] ImzaliIcerikTanimlayici { get; set; }

		public byte[] KaynakImzaDegeri { get; set; }
	}
}
