/*
 * Plain holder of country, locality and a postal address array; the three-argument constructor
 * keeps the array reference as given.
 */
namespace tr.com.welvirex.eimza.api.araclar {
	public class ImzaciKonumu {
		public string Ulke { get; set; }
		public string Yerel { get; set; }
		public string[] PostaAdresi { get; set; }
		public ImzaciKonumu () { }
		public ImzaciKonumu (string ulke, string yerel, string[] postaAdresi)
		{
			this.Ulke = ulke;
			this.Yerel = yerel;
			this.PostaAdresi = postaAdresi;
		}
	}
}
