using Org.BouncyCastle.Crypto.Signers;
using ZalneRio;
using ZalveRia.Parameters;

namespace ZalveRia
{
	/// <summary>
	/// ECDSA over digest(data); the signature is the same DER SEQUENCE of r and s as DSA's.
	/// </summary>
	internal class EcDsaVerifier : DsaVerifier
	{
		internal void Init(ECPublicKeyParameters key, IDigest digest)
		{
			Init(new ECDsaSigner(), key, digest);
		}
	}
}
