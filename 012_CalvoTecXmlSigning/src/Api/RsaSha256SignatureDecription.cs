/*
 * Describes an RSA PKCS#1 signature over SHA-256 for the .NET signature machinery. The constructor
 * names the key, formatter and deformatter types, and every formatter or deformatter it creates is
 * set to SHA-256 to match CreateDigest.
 */
using System.Security.Cryptography;

namespace CalvoTec.XmlSigning.Api
{
	internal class RsaSha256SignatureDecription : SignatureDescription
	{
		public RsaSha256SignatureDecription()
		{
			KeyAlgorithm = "System.Security.Cryptography.RSACryptoServiceProvider";
			FormatterAlgorithm = "System.Security.Cryptography.RSAPKCS1SignatureFormatter";
			DeformatterAlgorithm = "System.Security.Cryptography.RSAPKCS1SignatureDeformatter";
		}

		public override HashAlgorithm CreateDigest()
		{
			return SHA256.Create();
		}

		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			AsymmetricSignatureDeformatter item = base.CreateDeformatter(key);
			// Kept equal to CreateDigest's algorithm so the PKCS#1 encoding names the hash that
			// was actually computed.
			item.SetHashAlgorithm("SHA256");
			return item;
		}

		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			AsymmetricSignatureFormatter item = base.CreateFormatter(key);
			item.SetHashAlgorithm("SHA256");
			return item;
		}
	}
}
