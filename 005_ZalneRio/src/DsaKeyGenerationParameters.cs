/*
 * Holds the requested DSA key type for key generation, which can still be changed after
 * construction.
 */
namespace ZalneRio
{
	public class DsaKeyGenerationParameters : KeyGenerationParameters
	{
		public DsaKeyGenerationParameters(DsaKeyGenTypes keyType)
		{
			DsaKeyType = keyType;
		}

		public DsaKeyGenTypes DsaKeyType { get; set;}
	}
}
