using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// Domain of an elliptic curve: curve, base point G, order N, cofactor H and seed.
	/// </summary>
	internal class ECDomainParameters : Org.BouncyCastle.Crypto.Parameters.ECDomainParameters
	{
		internal ECDomainParameters(ECCurve curve, ECPoint g, BigInteger n, BigInteger h, byte[] seed)
			: base(curve, g, n, h, seed)
		{
		}
	}
}
