using Org.BouncyCastle.Math;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// DSA domain parameters p, q and g.
	/// </summary>
	internal class DssParameters : Org.BouncyCastle.Crypto.Parameters.DsaParameters
	{
		internal DssParameters(BigInteger p, BigInteger q, BigInteger g)
			: base(p, q, g)
		{
		}
	}
}
