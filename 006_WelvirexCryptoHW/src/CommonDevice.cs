namespace Welvirex.CryptoHW
{
	/// <summary>
	/// Holds one process-wide Device. Instance stays null until Set is called, and each later Set
	/// replaces it.
	/// </summary>
	public class CommonDevice
	{
		/// <summary>
		/// Sistem genelinde kullanılacak Device nesnesini ayarlar
		/// </summary>
		public static void Set(Device deviceManager)
		{
			CommonDevice.Instance = deviceManager;
		}
		/// <summary>
		/// Sistem genelinde kullanılacak Device nesnesini döner
		/// </summary>
		public static Device Instance { get; private set; }
	}
}
