using Org.BouncyCastle.Math.EC;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// EC public key: a point on the curve of the domain.
	/// </summary>
	internal class ECPublicKeyParameters : Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters
	{
		internal ECPublicKeyParameters(ECPoint q, ECDomainParameters domain)
			: base(q, domain)
		{
		}
	}
}
