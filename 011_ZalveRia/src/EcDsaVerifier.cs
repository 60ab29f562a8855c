using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using BelmeTo.X9;
using ZalneRio;
using ZalveRia.Parameters;

namespace ZalveRia
{
	/// <summary>
	/// ECDSA over digest(data); the signature is the DER SEQUENCE of r and s.
	/// </summary>
	internal class EcDsaVerifier : IVerifySignature
	{
		ECPublicKeyParameters key;
		IDigest digest;

		internal void Init(ECPublicKeyParameters key, IDigest digest)
		{
			this.key = key;
			this.digest = digest;
		}

		public bool Verify(byte[] data, byte[] signature)
		{
			EcDsaSigValue sigValue = new EcDsaSigValue();
			sigValue.Decode(signature);
			ECDsaSigner signer = new ECDsaSigner();
			signer.Init(false, key);
			return signer.VerifySignature(digest.Digest(data),
				new BigInteger(1, sigValue.R.OctetString), new BigInteger(1, sigValue.S.OctetString));
		}
	}
}
