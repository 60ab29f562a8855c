using Org.BouncyCastle.Math;
using ZalneRio;
using ZalveRia.Parameters;

namespace ZalveRia
{
	/// <summary>
	/// RSASSA-PKCS1-v1_5: the signature raised to the public exponent must give
	/// 00 01 FF..FF 00 DigestInfo(digest(data)).
	/// </summary>
	internal class RsaVerifier : IVerifySignature
	{
		RsaKeyParameters key;
		IDigest digest;

		internal void Init(RsaKeyParameters key, IDigest digest)
		{
			this.key = key;
			this.digest = digest;
		}

		public bool Verify(byte[] data, byte[] signature)
		{
			int k = (key.Modulus.BitLength + 7) / 8;
			byte[] em = RsaPublicOperation(key, signature, k);
			if(em == null)
			{
				return false;
			}
			byte[] digestInfo = Formatter.GetDigestInfo(digest.Digest(data), digest.Algorithm.Algorithm.Value);
			// 00 01, at least eight FF, 00, then the DigestInfo.
			if(digestInfo.Length + 11 > k)
			{
				return false;
			}
			byte[] expected = new byte[k];
			expected[1] = 0x01;
			for(int i = 2; i < k - digestInfo.Length - 1; i++)
			{
				expected[i] = 0xFF;
			}
			digestInfo.CopyTo(expected, k - digestInfo.Length);
			return Utils.isEqual(em, expected);
		}

		/// <summary>
		/// signature^e mod n as k bytes, big-endian; null when the signature is not below n or
		/// not k bytes long.
		/// </summary>
		internal static byte[] RsaPublicOperation(RsaKeyParameters key, byte[] signature, int k)
		{
			if(signature == null || signature.Length != k)
			{
				return null;
			}
			BigInteger s = new BigInteger(1, signature);
			if(s.CompareTo(key.Modulus) >= 0)
			{
				return null;
			}
			byte[] m = s.ModPow(key.Exponent, key.Modulus).ToByteArrayUnsigned();
			byte[] em = new byte[k];
			m.CopyTo(em, k - m.Length);
			return em;
		}
	}
}
