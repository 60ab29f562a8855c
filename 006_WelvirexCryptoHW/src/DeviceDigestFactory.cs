/*
 * Maps a requested digest algorithm to a digestor bound to the Device passed to the constructor.
 * Each call returns a new instance.
 */
using System;
using ZalneRio;
using Welvirex.CryptoHW.Digestion;

namespace Welvirex.CryptoHW
{
	public class DeviceDigestFactory : IDigestFactory
	{
		Device device;
		public DeviceDigestFactory(Device device)
		{
			this.device = device;
		}
		public IDigest GetInstance(DigestParameters digestParams)
		{
			switch (digestParams.DigestType)
			{
				case DigestAlgorithmType.SHA_1:
					return new CryptoHW.Digestion.Sha1Digestor(this.device);
				// Handled the same way as SHA_1.
				case DigestAlgorithmType.SHA_IDENTIFIED_BY_DOCUMENT:
					return new CryptoHW.Digestion.Sha1Digestor(this.device);
				case DigestAlgorithmType.SHA_256:
					return new CryptoHW.Digestion.Sha256Digestor(this.device);
				case DigestAlgorithmType.SHA_224:
					return new CryptoHW.Digestion.Sha224Digestor(this.device);
				case DigestAlgorithmType.SHA_384:
					return new CryptoHW.Digestion.Sha384Digestor(this.device);
				case DigestAlgorithmType.SHA_512:
					return new CryptoHW.Digestion.Sha512Digestor(this.device);
				// Any algorithm type not listed above throws.
				default:
					throw new Exception("özet algoritması desteklenmiyor");
			}
		}
	}
}
