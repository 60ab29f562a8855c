/*
 * Holds proxy settings and converts both ways with ZalneRio.Config.Proxy, copying Name, Host,
 * Domain, UserName, Password and Port field by field. Kopyala returns a new instance with the same
 * six values, so later edits to the copy do not touch the original.
 */
namespace tr.com.welvirex.eimza.api.araclar {
	public class VekilSunucu {
		public VekilSunucu () { }
		public string Ad { get; set; }
		public string Sunucu { get; set; }
		public string AlanAdi { get; set; }
		public string KullaniciAdi { get; set; }
		public string Parola { get; set; }
		public int Port { get; set; }

		internal VekilSunucu (ZalneRio.Config.Proxy proxy)
		{
			AlanAdi = proxy.Domain;
			Sunucu = proxy.Host;
			Port = proxy.Port;
			KullaniciAdi = proxy.UserName;
			Parola = proxy.Password;
			Ad = proxy.Name;
		}

		internal ZalneRio.Config.Proxy CreateProxy ()
		{
			return new ZalneRio.Config.Proxy () { Name = Ad, Host = Sunucu, Domain = AlanAdi, UserName = KullaniciAdi, Password = Parola, Port = Port };
		}	

		internal VekilSunucu Kopyala ()
		{
			return new VekilSunucu () { Ad = Ad, Sunucu = Sunucu, AlanAdi = AlanAdi, KullaniciAdi = KullaniciAdi, Parola = Parola, Port = Port };
		}
	}
}
