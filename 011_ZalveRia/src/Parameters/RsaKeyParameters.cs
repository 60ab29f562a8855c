using Org.BouncyCastle.Math;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// RSA public key: modulus and public exponent.
	/// </summary>
	internal class RsaKeyParameters : Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters
	{
		internal RsaKeyParameters(BigInteger modulus, BigInteger exponent)
			: base(false, modulus, exponent)
		{
		}
	}
}
