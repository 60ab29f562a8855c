using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;

namespace ZalveRia
{
	/// <summary>
	/// Named curves of SEC 2 by OID; null for a curve it does not know.
	/// </summary>
	internal static class SecNamedCurves
	{
		internal static X9ECParameters GetByOid(string oid)
		{
			return Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetByOid(new DerObjectIdentifier(oid));
		}
	}
}
