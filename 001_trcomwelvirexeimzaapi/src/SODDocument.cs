using System;
using ZalneRio;
using BelmeTo;
using BelmeTo.CMS;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Security Object Document PKCS#7/CMS imzasıyla imzalanmış dokümanları içeren bir sınıftır
	/// </summary>
	public class SODDocument : Document
	{
		/// <summary>
		/// İmzalanacak veriyi alan  <see cref="SODDocument"/> sınıfının yapılandırıcısıdır.
		/// </summary>
		/// <param name="data">İmzalanacak veri</param>
		public SODDocument(byte[] data) : base(data)
		{
		}

		/// <summary>
		/// Yeni bir imza atmak için imzalı veri içersini boş hale getirir
		/// Bu metot API dışında kullanılacaksa imza atmadan önce çağrılmalıdır
		/// </summary>
		protected override void UnsafeSignInit()
		{
			// Only an unsigned document gets a fresh SignedData. Once signed, the existing
			// structure and its signatures are left as they are, so calling this again drops
			// nothing.
			if (!IsSigned)
			{
				signedData = new SignedData();
				signedData.SetExplicitTagged(AsnClass.ContextSpecific, 0);
				signedData.Version.Value = 3;
				// The plain data is embedded as the encapsulated content.
				signedData.EncapContentInfo.EContent.Octet = PlainData;
				signedData.EncapContentInfo.EContentType.Value = "1.3.27.1.1.1";
			}
		}
	}
}
