using ZalneRio;
using ZalveRia.Parameters;

namespace ZalveRia
{
	/// <summary>
	/// RSASSA-PSS (EMSA-PSS-VERIFY of RFC 8017) with MGF1 and the trailer byte BC.
	/// </summary>
	internal class PssVerifier : IVerifySignature
	{
		RsaPssParameters parameters;
		IDigest digest;

		internal void Init(RsaPssParameters parameters, IDigest digest)
		{
			this.parameters = parameters;
			this.digest = digest;
		}

		public bool Verify(byte[] data, byte[] signature)
		{
			// Only MGF1 and trailer field 1 (the byte BC) are defined.
			if(parameters.Mgf.MgfOid != "1.2.840.113549.1.1.8" || parameters.TrailerField != 1)
			{
				return false;
			}
			RsaKeyParameters key = parameters.Key;
			int modBits = key.Modulus.BitLength;
			int k = (modBits + 7) / 8;
			byte[] decrypted = RsaVerifier.RsaPublicOperation(key, signature, k);
			if(decrypted == null)
			{
				return false;
			}
			int emBits = modBits - 1;
			int emLen = (emBits + 7) / 8;
			// When emBits is a multiple of 8 the first byte of the k-byte result must be zero.
			if(k > emLen && decrypted[0] != 0)
			{
				return false;
			}
			byte[] em = new byte[emLen];
			System.Array.Copy(decrypted, k - emLen, em, 0, emLen);

			byte[] mHash = digest.Digest(data);
			int hLen = mHash.Length;
			int sLen = parameters.SaltLength;
			if(emLen < hLen + sLen + 2 || em[emLen - 1] != 0xBC)
			{
				return false;
			}
			int dbLen = emLen - hLen - 1;
			byte topMask = (byte)(0xFF >> (8 * emLen - emBits));
			if((em[0] & ~topMask) != 0)
			{
				return false;
			}
			byte[] h = new byte[hLen];
			System.Array.Copy(em, dbLen, h, 0, hLen);
			byte[] db = Mgf1.Compute(parameters.Mgf.Digest, h, dbLen);
			for(int i = 0; i < dbLen; i++)
			{
				db[i] ^= em[i];
			}
			db[0] &= topMask;
			for(int i = 0; i < dbLen - sLen - 1; i++)
			{
				if(db[i] != 0)
				{
					return false;
				}
			}
			if(db[dbLen - sLen - 1] != 0x01)
			{
				return false;
			}
			// M' = 8 zero bytes || mHash || salt
			byte[] mPrime = new byte[8 + hLen + sLen];
			mHash.CopyTo(mPrime, 8);
			System.Array.Copy(db, dbLen - sLen, mPrime, 8 + hLen, sLen);
			return Utils.isEqual(digest.Digest(mPrime), h);
		}
	}
}
