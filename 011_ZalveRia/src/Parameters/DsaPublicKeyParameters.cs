using Org.BouncyCastle.Math;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// DSA public key y with its domain parameters.
	/// </summary>
	internal class DsaPublicKeyParameters : Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters
	{
		internal DsaPublicKeyParameters(BigInteger y, DssParameters parameters)
			: base(y, parameters)
		{
		}
	}
}
