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
		Org.BouncyCastle.Crypto.IDsa signer;
		IDigest digest;

		internal void Init(DsaPublicKeyParameters key, IDigest digest)
		{
			Init(new DsaSigner(), key, digest);
		}

		/// <summary>
		/// Protected so that a subclass can pass another IDsa implementation with its own key type.
		/// </summary>
		protected void Init(Org.BouncyCastle.Crypto.IDsa signer, Org.BouncyCastle.Crypto.ICipherParameters key, IDigest digest)
		{
			// false puts the signer in verification mode; it is initialised once and reused for
			// every Verify call.
			signer.Init(false, key);
			this.signer = signer;
			this.digest = digest;
		}

		public bool Verify(byte[] data, byte[] signature)
		{
			DssSigValue sigValue = new DssSigValue();
			sigValue.Decode(signature);
			// R and S bytes are read as unsigned magnitudes, so a leading high bit is never taken
			// as negative.
			return signer.VerifySignature(digest.Digest(data),
				new BigInteger(1, sigValue.R.OctetString), new BigInteger(1, sigValue.S.OctetString));
		}
	}
}
