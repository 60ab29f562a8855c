using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;

namespace ZalveRia
{
	/// <summary>
	/// Named curves of ANSI X9.62 by OID; null for a curve it does not know.
	/// </summary>
	internal static class X962NamedCurves
	{
		internal static X9ECParameters GetByOid(string oid)
		{
			return Org.BouncyCastle.Asn1.X9.X962NamedCurves.GetByOid(new DerObjectIdentifier(oid));
		}
	}
}
