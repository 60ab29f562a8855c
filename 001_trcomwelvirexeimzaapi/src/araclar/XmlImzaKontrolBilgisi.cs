/*
 * KontrolBilgisi that also carries an internally set signer certificate and timestamp result; the
 * three-argument constructor first builds a ZalneRio.Result from sender, message and code.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public sealed class XmlImzaKontrolBilgisi : KontrolBilgisi
	{
		internal XmlImzaKontrolBilgisi (object sender, string message, ZalneRio.ResultCode code) : this (new ZalneRio.Result (sender, message, code))
		{
		}
		
		internal XmlImzaKontrolBilgisi (ZalneRio.Result result) : base (result)
		{
		}

		public Sertifika ImzaciSertifika { get; internal set; }

		public ZamanDamgasiSonucu ZamandamgasiBilgisi { get; internal set; }
	}
}
