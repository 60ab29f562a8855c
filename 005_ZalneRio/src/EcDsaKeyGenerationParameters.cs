/*
 * Holds the requested EcDsa key type for key generation.
 */
using System.Xml.Serialization;


namespace ZalneRio
{
    public class EcDsaKeyGenerationParameters : KeyGenerationParameters
    {
		public EcDsaKeyGenerationParameters(EcDsaKeyGenerationParameterType keyType)
		{
			KeyType = keyType;
		}

		/// <summary>
		/// The parameterless constructor leaves KeyType at its enum default until it is set.
		/// </summary>
		public EcDsaKeyGenerationParameters() { }

        public EcDsaKeyGenerationParameterType KeyType { get; set; }
    }
}
