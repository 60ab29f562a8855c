using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using BelmeTo.X9;
using ZalneRio;
using ZalveRia.Parameters;

namespace ZalveRia
{
	/// <summary>
	/// DSA over digest(data); the signature is the DER SEQUENCE of r and s.
	/// </summary>
	internal class DsaVerifier : IVerifySignature
	{
		DsaPublicKeyParameters key;
		IDigest digest;

		internal void Init(DsaPublicKeyParameters key, IDigest digest)
		{
			this.key = key;
			this.digest = digest;
		}

		public bool Verify(byte[] data, byte[] signature)
		{
			DssSigValue sigValue = new DssSigValue();
			sigValue.Decode(signature);
			DsaSigner signer = new DsaSigner();
			signer.Init(false, key);
			return signer.VerifySignature(digest.Digest(data),
				new BigInteger(1, sigValue.R.OctetString), new BigInteger(1, sigValue.S.OctetString));
		}
	}
}
