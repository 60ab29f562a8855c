using System;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Security Object Document PKCS#7/CMS imzasıyla imzalanmış imzalı veriyi içeren bir sınıftır
	/// </summary>
	public class SODImzaliVeri : ImzaliVeri
	{
		/// <summary>
		/// SOD formatında imzalanmış imzalı veri örneğini oluşturan yapılandırıcı
		/// </summary>
		/// <param name="data">İmza içersindeki ham veri</param>
		public SODImzaliVeri(byte[] data) : base(data) 
		{
			// Replaces whatever the base constructor set, so signing goes through the SignedData
			// setup in SODDocument.
			signedDocument = new SODDocument(data);
		}
	}
}
